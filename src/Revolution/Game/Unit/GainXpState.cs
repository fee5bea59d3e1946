namespace Revolution.Game.Unit
{
    using TortaRia.Core.GenericStateMachine;

    public class GainXpState : UnitBaseState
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
                // Plays the XP gain only when the entity is a UnitStateController.
                controller.m_UnitFacade.GainXp();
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
