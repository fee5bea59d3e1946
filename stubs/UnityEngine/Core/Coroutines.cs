// Stand-in for the Unity engine (UnityEngine): coroutines, yield instructions and Invoke, resumed
// by the frames in game time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal IEnumerator m_Root;
        internal object m_Waiting;
        internal float m_WaitUntil;
        internal bool m_Done;
    }

    internal static class Coroutines
    {
        internal enum Phase
        {
            Update,
            EndOfFrame
        }

        private class Invocation
        {
            public MonoBehaviour m_Owner;
            public string m_Method;
            public float m_Time;
        }

        private static readonly List<Coroutine> s_Running = new List<Coroutine>();
        private static readonly List<Invocation> s_Invokes = new List<Invocation>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Root = routine;
            co.m_Stack.Push(routine);
            s_Running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            if (co != null)
            {
                co.m_Done = true;
                s_Running.Remove(co);
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.m_Owner == owner && co.m_Root == routine)
                {
                    Stop(co);
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (ReferenceEquals(co.m_Owner, owner))
                {
                    Stop(co);
                }
            }
        }

        internal static void Clear()
        {
            s_Running.Clear();
            s_Invokes.Clear();
        }

        internal static void Resume(Phase phase)
        {
            if (phase == Phase.Update)
            {
                RunInvokes();
            }
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.m_Done)
                {
                    continue;
                }
                if (co.m_Owner.m_Destroyed)
                {
                    Stop(co);
                    continue;
                }
                if (IsReady(co, phase))
                {
                    Advance(co);
                }
            }
        }

        private static bool IsReady(Coroutine co, Phase phase)
        {
            object w = co.m_Waiting;
            if (w is WaitForEndOfFrame)
            {
                return phase == Phase.EndOfFrame;
            }
            if (phase != Phase.Update)
            {
                return false;
            }
            if (w == null)
            {
                return true;
            }
            if (w is WaitForSeconds)
            {
                return Time.time >= co.m_WaitUntil;
            }
            if (w is Coroutine)
            {
                return ((Coroutine)w).m_Done;
            }
            if (w is AsyncOperation)
            {
                return ((AsyncOperation)w).isDone;
            }
            return true;
        }

        private static void Advance(Coroutine co)
        {
            while (co.m_Stack.Count > 0 && !co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                if (top is CustomYieldInstruction)
                {
                    if (top.MoveNext())
                    {
                        co.m_Waiting = null;
                        return;
                    }
                    co.m_Stack.Pop();
                    continue;
                }
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception ex)
                {
                    // The exception also goes into EngineLoop.Exceptions, a list Unity does not
                    // have. As in Unity, the coroutine then ends.
                    EngineLoop.Report(ex);
                    break;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    co.m_Stack.Push((IEnumerator)current);
                    continue;
                }
                co.m_Waiting = current;
                if (current is WaitForSeconds)
                {
                    co.m_WaitUntil = Time.time + ((WaitForSeconds)current).m_Seconds;
                }
                return;
            }
            co.m_Done = true;
            s_Running.Remove(co);
        }

        #region Invoke

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            s_Invokes.Add(new Invocation { m_Owner = owner, m_Method = method, m_Time = Time.time + delay });
        }

        private static void RunInvokes()
        {
            List<Invocation> due = s_Invokes.FindAll(i => i.m_Time <= Time.time);
            s_Invokes.RemoveAll(i => i.m_Time <= Time.time);
            foreach (Invocation i in due)
            {
                if (!i.m_Owner.m_Destroyed && i.m_Owner.gameObject.activeInHierarchy)
                {
                    EngineLoop.CallMessage(i.m_Owner, i.m_Method);
                }
            }
        }

        #endregion
    }
}
