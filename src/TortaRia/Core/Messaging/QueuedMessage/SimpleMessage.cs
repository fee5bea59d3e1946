/*
 * Message for the queued system, built with type 0 and no data.
 */
using UnityEngine;

namespace TortaRia.Core.Messaging.QueuedMessage
{
    public class SimpleMessage : SimpleBroadcast
    {
        public SimpleMessage()
        {
            
        }     
    }
}
