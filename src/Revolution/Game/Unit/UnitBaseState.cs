namespace Revolution.Game.Unit
{
    using TortaRia.Core.GenericStateMachine;

    /// <summary>
    /// Base state for all UnitPrefabProxy states
    /// </summary>
    public abstract class UnitBaseState : State
    {
        /// <summary>
        /// Setup start procedures
        /// </summary>
        public override void Enter(GameEntity entity)
        {
            base.Enter(entity);
            ((UnitStateController)entity).PerformStart(this);
        }

        /// <summary>
        /// Setup end procedures
        /// </summary>
        public override void Exit(GameEntity entity)
        {
            base.Exit(entity);
            ((UnitStateController)entity).PerformFinished(this);
        }
    }
}
