/*
 * Keeps two separate stores keyed by channel name: lists of event handlers, reached through nested
 * dictionaries by channel and then by int id, and FIFO queues of broadcasts for messages. Each
 * string-id overload goes through Hash, so a name and its hash reach the same handlers.
 * Registering or queuing creates a channel's entries on demand, while dispatching, unregistering
 * and reading never do, so no setup call is needed first. Event handlers and message queues of the
 * same channel never affect each other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TortaRia.Core.Messaging.EventSystem;

namespace TortaRia.Core.Messaging
{
    /// <summary>
    /// Events are dispatched at once to the handlers registered for a channel and an id; messages
    /// wait in a queue per channel until someone takes them. Event ids are ints, usually made with
    /// Hash from a name; a string id is hashed the same way.
    /// </summary>
    public class MessagingManager : Singleton<MessagingManager>
    {
        /// <summary>
        /// Handlers are kept in registration order. Inner maps and lists are only created, never
        /// removed, so they stay even after UnregisterEvent empties them.
        /// </summary>
        private readonly Dictionary<string, Dictionary<int, List<Action<SimpleEvent>>>> m_Events = new Dictionary<string, Dictionary<int, List<Action<SimpleEvent>>>>();
        private readonly Dictionary<string, Queue<SimpleBroadcast>> m_Queues = new Dictionary<string, Queue<SimpleBroadcast>>();

        /// <summary>
        /// A stable hash of a name (FNV-1a), the same in every run.
        /// </summary>
        public static int Hash(string name)
        {
            unchecked
            {
                // Inside unchecked, the multiply wraps modulo 2^32, and the final cast keeps the
                // bits, so values above int.MaxValue become negative (2166136261 would give
                // -2128831035).
                uint hash = 2166136261;
                foreach (char c in name)
                {
                    // Each char is a whole UTF-16 unit, so ASCII names hash as byte-wise FNV-1a
                    // would, but other characters do not.
                    hash = (hash ^ c) * 16777619;
                }
                return (int)hash;
            }
        }

        #region Events

        public void RegisterEvent(string channel, int id, Action<SimpleEvent> handler)
        {
            Dictionary<int, List<Action<SimpleEvent>>> events;
            if (!m_Events.TryGetValue(channel, out events))
            {
                events = new Dictionary<int, List<Action<SimpleEvent>>>();
                m_Events[channel] = events;
            }

            List<Action<SimpleEvent>> handlers;
            if (!events.TryGetValue(id, out handlers))
            {
                handlers = new List<Action<SimpleEvent>>();
                events[id] = handlers;
            }

            // Duplicates are not checked: a handler added twice runs twice on each dispatch.
            handlers.Add(handler);
        }

        public void RegisterEvent(string channel, string id, Action<SimpleEvent> handler)
        {
            RegisterEvent(channel, Hash(id), handler);
        }

        public void UnregisterEvent(string channel, int id, Action<SimpleEvent> handler)
        {
            Dictionary<int, List<Action<SimpleEvent>>> events;
            List<Action<SimpleEvent>> handlers;
            if (m_Events.TryGetValue(channel, out events) && events.TryGetValue(id, out handlers))
            {
                // List.Remove drops only the first matching delegate. An unknown channel, id or
                // handler is ignored without error.
                handlers.Remove(handler);
            }
        }

        public void UnregisterEvent(string channel, string id, Action<SimpleEvent> handler)
        {
            UnregisterEvent(channel, Hash(id), handler);
        }

        public void DispatchEvent(string channel, int id, SimpleEvent data)
        {
            Dictionary<int, List<Action<SimpleEvent>>> events;
            List<Action<SimpleEvent>> handlers;
            // An event that has no handlers is lost, not kept for handlers registered later.
            if (!m_Events.TryGetValue(channel, out events) || !events.TryGetValue(id, out handlers))
            {
                return;
            }

            // A handler may register or unregister while the event is dispatched.
            foreach (Action<SimpleEvent> handler in handlers.ToArray())
            {
                MessagingExplorerHelper.Invoke(handler);
                // The loop runs over a snapshot, so a handler removed during this dispatch still
                // runs this time and one added only runs from the next. An exception stops the
                // handlers after it.
                handler(data);
            }
        }

        public void DispatchEvent(string channel, int id)
        {
            // Handlers of data-less events receive null.
            DispatchEvent(channel, id, null);
        }

        public void DispatchEvent(string channel, string id)
        {
            DispatchEvent(channel, Hash(id), null);
        }

        #endregion

        #region Messages

        public void QueueMessage(string channel, SimpleBroadcast message)
        {
            Queue<SimpleBroadcast> queue;
            if (!m_Queues.TryGetValue(channel, out queue))
            {
                queue = new Queue<SimpleBroadcast>();
                m_Queues[channel] = queue;
            }

            queue.Enqueue(message);
        }

        /// <summary>
        /// Throws InvalidOperationException when the channel holds no message.
        /// </summary>
        public SimpleBroadcast DequeueMessage(string channel)
        {
            Queue<SimpleBroadcast> queue;
            if (!m_Queues.TryGetValue(channel, out queue))
            {
                // A known channel with an empty queue throws the same exception type from
                // Queue.Dequeue.
                throw new InvalidOperationException("Channel " + channel + " has no messages");
            }

            return queue.Dequeue();
        }

        public bool HasQueueItems(string channel)
        {
            Queue<SimpleBroadcast> queue;
            return m_Queues.TryGetValue(channel, out queue) && queue.Count > 0;
        }

        public void ClearChannel(string channel)
        {
            // The pending messages are discarded; event handlers on the channel stay registered.
            m_Queues.Remove(channel);
        }

        #endregion
    }
}
