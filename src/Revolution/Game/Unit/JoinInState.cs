namespace Revolution.Game.Unit
{
    using TortaRia.Core.GenericStateMachine;

    public class JoinInState : UnitBaseState
    {
        /// <summary>
        /// Performs a transition besides doing something with the unit
        /// </summary>
        /// <param name="entity"></param>
        public override void Enter(GameEntity entity)
        {
            base.Enter(entity);
            UnitStateController controller = entity as UnitStateController;
            if (controller != null)
            {
                // Plays the join animation after the base perform-start callback.
                controller.m_UnitFacade.JoinIn();
            }
        }

        public override void Exit(GameEntity entity)
        {
            base.Exit(entity);
        }
    }
}
