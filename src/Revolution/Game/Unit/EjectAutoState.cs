namespace Revolution.Game.Unit
{
    using TortaRia.Core.GenericStateMachine;

    public class EjectAutoState : UnitBaseState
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
                // Plays the eject animation; the base Enter has already raised perform-start.
                controller.m_UnitFacade.Eject();
            }
        }
    }
}
