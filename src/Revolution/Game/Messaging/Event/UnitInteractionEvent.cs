/*
 * Event carrying an InteractionData, which listeners get back from GetData.
 */
namespace Revolution.Game.Messaging.Event
{
    public class UnitInteractionEvent : GameEvent<InteractionData>
    {
        public UnitInteractionEvent(InteractionData data)
        {
            m_Data = data;
        }
    }
}
