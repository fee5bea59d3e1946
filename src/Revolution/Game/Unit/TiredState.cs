/*
 * Tired unit state whose entry asks the facade to play tired. It skips the base hooks, so
 * PerformStart and PerformFinished are never raised.
 */
namespace Revolution.Game.Unit
{
    using TortaRia.Core.GenericStateMachine;

    public class TiredState : UnitBaseState
    {
        public override void Enter(GameEntity entity)
        {
            // No base because has other procedures
            var controller = entity as UnitStateController;
            if (controller != null)
            {
                controller.m_UnitFacade.Tired();
            }
        }

        /// <summary>
        /// Empty on purpose: calling base here would raise PerformFinished for tired.
        /// </summary>
        public override void Exit(GameEntity entity)
        {
        }
    }
}
