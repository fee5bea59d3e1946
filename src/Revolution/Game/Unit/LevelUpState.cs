namespace Revolution.Game.Unit
{
    using TortaRia.Core.GenericStateMachine;

    public class LevelUpState : UnitBaseState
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
                // Plays the level-up effect on the unit.
                controller.m_UnitFacade.GainLevel();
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
