namespace Revolution.Game.Unit
{
    using TortaRia.Core.GenericStateMachine;
    using UnityEngine;

    /// <summary>
    /// State "Heal"
    /// </summary>
    public class HealState : CastState
    {
        private UnitStateController m_StateController;

        /// <summary>
        /// Performs a transition besides doing something with the unit
        /// </summary>
        /// <param name="entity"></param>
        public override void Enter(GameEntity entity)
        {
            base.Enter(entity);
            // The cast is stored so that Cast can reach the facade later.
            this.m_StateController = entity as UnitStateController;
        }

        /// <summary>
        /// Nothing to do when being finished
        /// </summary>
        /// <param name="entity"></param>
        public override void Exit(GameEntity entity)
        {
            base.Exit(entity);
        }

        public override void Cast(Vector3 target, Vector3 origin)
        {
            // Cast before Enter throws, because the controller is still null.
            this.m_StateController.m_UnitFacade.Heal(target, origin);
        }
    }
}
