// Stand-in for Unity's event types (UnityEngine.Events): listeners added at run time are really
// called by Invoke, in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// An event without arguments. Run-time listeners are not serialized, so a clone made by
    /// Instantiate starts without them, as in Unity.
    /// </summary>
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized]
        private List<UnityAction> m_Calls;

        public void AddListener(UnityAction call)
        {
            if (m_Calls == null)
            {
                m_Calls = new List<UnityAction>();
            }
            m_Calls.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            if (m_Calls != null)
            {
                m_Calls.RemoveAll(c => c == call);
            }
        }

        public void RemoveAllListeners()
        {
            if (m_Calls != null)
            {
                m_Calls.Clear();
            }
        }

        /// <summary>
        /// Calls the listeners present when Invoke starts; one added during the call waits for the next.
        /// </summary>
        public void Invoke()
        {
            if (m_Calls == null)
            {
                return;
            }
            foreach (UnityAction call in m_Calls.ToArray())
            {
                call();
            }
        }
    }

    /// <summary>
    /// An event with one argument (Toggle.onValueChanged is one with a bool).
    /// </summary>
    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized]
        private List<UnityAction<T0>> m_Calls;

        public void AddListener(UnityAction<T0> call)
        {
            if (m_Calls == null)
            {
                m_Calls = new List<UnityAction<T0>>();
            }
            m_Calls.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            if (m_Calls != null)
            {
                m_Calls.RemoveAll(c => c == call);
            }
        }

        public void RemoveAllListeners()
        {
            if (m_Calls != null)
            {
                m_Calls.Clear();
            }
        }

        public void Invoke(T0 arg0)
        {
            if (m_Calls == null)
            {
                return;
            }
            foreach (UnityAction<T0> call in m_Calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}
