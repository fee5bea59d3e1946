/*
 * Event carrying a MissionData, which listeners read back through GetData.
 */
using Revolution.Game.Data;

namespace Revolution.Game.Messaging.Event
{
    public class MissionDataEvent : GameEvent<MissionData>
    {
        public MissionDataEvent(MissionData data)
        {
            m_Data = data;
        }
    }
}
