namespace Revolution.Game.Unit
{
    using TortaRia.Core.GenericStateMachine;

    public class DieState : UnitBaseState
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
                // A non-unit entity skips the die animation, but the base callbacks still run.
                controller.m_UnitFacade.Die();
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
