/*
 * Mission selection event; its constructor stores the given integer in m_Data.
 */
using Revolution.Game.Data;

namespace Revolution.Game.Messaging.Event
{
    public class SelectMissionEvent : GameEvent<MissionData>
    {
        public SelectMissionEvent(int data)
        {
            m_Data = data;
        }
    }
}
