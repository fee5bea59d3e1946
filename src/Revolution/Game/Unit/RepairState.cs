namespace Revolution.Game.Unit
{
    using TortaRia.Core.GenericStateMachine;
    using UnityEngine;

    public class RepairState : CastState
    {
        private UnitStateController m_StateController;

        /// <summary>
        /// Performs a transition besides doing something with the unit
        /// </summary>
        /// <param name="entity"></param>
        public override void Enter(GameEntity entity)
        {
            base.Enter(entity);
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
            // Cast needs Enter to have run first, so the controller is not null.
            this.m_StateController.m_UnitFacade.Repair(target, origin);
        }
    }
}
