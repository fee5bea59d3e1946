/*
 * Base payload for events and messages: an integer type that defaults to 0, and an untyped data
 * object that callers must cast.
 */
using UnityEngine;

namespace TortaRia.Core.Messaging
{
    public class SimpleBroadcast
    {
        public int m_Type;
        public object m_Data;

        public SimpleBroadcast()
        {
            m_Type = 0;
            m_Data = null;
        }

        public SimpleBroadcast(int type)
        {
            m_Type = type;
            m_Data = null;
        }

        public SimpleBroadcast(int type, object data)
        {
            m_Type = type;
            m_Data = data;
        }
    }
}
