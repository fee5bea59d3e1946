namespace Revolution.Game.Unit
{
    using TortaRia.Core.GenericStateMachine;
    using UnityEngine;

    /// <summary>
    /// The attack action is carried out by Cast, not by Enter; Enter only stores the controller.
    /// </summary>
    public class AttackState : CastState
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
            // The controller is null until Enter has run, so Cast must be called after Enter.
            this.m_StateController.m_UnitFacade.Attack(target, origin);
        }
    }
}
