/*
 * Event carrying one mission's progress record, which listeners read back through GetData.
 */
using Revolution.Game.Info;

namespace Revolution.Game.Messaging.Event
{
    public class MissionInfoEvent : GameEvent<MissionInfo>
    {
        public MissionInfoEvent(MissionInfo info)
        {
            m_Data = info;
        }
    }
}
