/*
 * Event carrying a string, which listeners read back through GetData.
 */
using Revolution.Game.Unit;

namespace Revolution.Game.Messaging.Event
{
    public class TeamFinishedEvent : GameEvent<string>
    {
        public TeamFinishedEvent(string data)
        {
            m_Data = data;
        }
    }
}
