namespace Revolution.Game.Unit
{
    using TortaRia.Core.GenericStateMachine;
    using UnityEngine;
    using TortaRia.Core;

    /// <summary>
    /// State "Move"
    /// </summary>
    public class MoveState : CastState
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
        /// Stops walking when being finished
        /// </summary>
        /// <param name="entity"></param>
        public override void Exit(GameEntity entity)
        {
            base.Exit(entity);

            // Leaving the state always stops walking and clears the triggers, whatever ends the
            // move.
            this.m_StateController.m_UnitFacade.StopWalk();
            this.m_StateController.m_UnitFacade.ClearWalkTriggers();
        }

        public override void Cast(Vector3 target, Vector3 origin)
        {
            // The facing comes from the direction between origin and target.
            this.m_StateController.m_UnitFacade.Walk(DirectionHelper.GetEnum(target, origin));
        }
    }
}
