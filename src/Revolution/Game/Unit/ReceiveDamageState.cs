namespace Revolution.Game.Unit
{
    using TortaRia.Core.GenericStateMachine;
    using UnityEngine;

    public class ReceiveDamageState : UnitBaseState
    {
        /// <summary>
        /// Performs a transition besides doing something with the unit
        /// </summary>
        /// <param name="entity"></param>
        public override void Enter(GameEntity entity)
        {
            base.Enter(entity);
            var controller = entity as UnitStateController;
            if (controller != null)
            {
                // Both flags are false on every plain damage reaction.
                controller.m_UnitFacade.TakeDamage(false, false);
            }
        }

        /// <summary>
        /// Nothing to do when being finished
        /// </summary>
        /// <param name="entity"></param>
        public override void Exit(GameEntity entity)
        {
            base.Exit(entity);
        }
    }
}
