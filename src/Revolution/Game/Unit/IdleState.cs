/*
 * Idle unit state whose entry asks the facade to play idle. It skips the base hooks, so
 * PerformStart and PerformFinished are never raised.
 */
namespace Revolution.Game.Unit
{
    using TortaRia.Core.GenericStateMachine;

    public class IdleState : UnitBaseState
    {
        public override void Enter(GameEntity entity)
        {
            // No base because has other procedures
            var controller = entity as UnitStateController;
            if (controller != null)
            {
                controller.m_UnitFacade.Idle();
            }
        }

        /// <summary>
        /// Empty on purpose: calling base here would raise PerformFinished for idle.
        /// </summary>
        public override void Exit(GameEntity entity)
        {
        }
    }
}
