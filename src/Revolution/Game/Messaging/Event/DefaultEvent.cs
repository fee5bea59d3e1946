/*
 * Generic interaction event; GetData returns null when the object passed to the constructor is not
 * an InteractionData.
 */
namespace Revolution.Game.Messaging.Event
{
    public class DefaultEvent : GameEvent<InteractionData>
    {
        public DefaultEvent(object data)
        {
            m_Data = data;
        }

        public DefaultEvent(InteractionData interactionData)
        {
            m_Data = interactionData;
        }
    }
}
