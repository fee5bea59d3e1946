namespace Revolution.Game.Unit
{
    using TortaRia.Core.GenericStateMachine;

    public class ReceiveHealState : UnitBaseState
    {
        private UnitStateController m_StateController;

        /// <summary>
        /// Performs a transition besides doing something with the unit
        /// </summary>
        /// <param name="entity"></param>
        public override void Enter(GameEntity entity)
        {
            // The base Enter is not called, so receiving a heal raises no perform-start, yet Exit
            // still raises perform-finished.
            this.m_StateController = entity as UnitStateController;

            if (this.m_StateController != null)
            {
                this.m_StateController.m_UnitFacade.ReceiveHeal();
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
