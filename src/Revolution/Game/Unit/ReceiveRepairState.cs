namespace Revolution.Game.Unit
{
    using TortaRia.Core.GenericStateMachine;
    using UnityEngine;

    public class ReceiveRepairState : UnitBaseState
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
                // Plays the repair reaction on the unit that receives it.
                controller.m_UnitFacade.ReceiveRepair();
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
