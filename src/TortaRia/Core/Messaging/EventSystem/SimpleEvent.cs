/*
 * Event carrying optional data; the data constructor leaves m_Type at 0.
 */
using UnityEngine;

namespace TortaRia.Core.Messaging.EventSystem
{
    public class SimpleEvent : SimpleBroadcast
    {
        public SimpleEvent()
        {
        }

        public SimpleEvent(object data)
        {
            m_Data = data;
        }
    }
}
