/*
 * Typed base for events: GetData casts the stored m_Data to T and returns null when it holds
 * another type.
 */
using TortaRia.Core.Messaging.EventSystem;

namespace Revolution.Game.Messaging.Event
{
    public abstract class GameEvent<T> : SimpleEvent where T : class
    {
        public virtual T GetData()
        {
            return m_Data as T;
        }
    }
}
