// Stand-in for the Unity engine (UnityEngine): the Animator and its controller assets. There are no
// clips or state graphs here; the Animator keeps its parameters and a current state that a test can
// read, and plays each state as one clip of one second of game time (or the length a test sets).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        protected RuntimeAnimatorController()
        {
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public AnimatorOverrideController()
        {
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly int m_NameHash;
        private readonly float m_NormalizedTime;
        private readonly float m_Length;

        internal AnimatorStateInfo(int nameHash, float normalizedTime, float length)
        {
            m_NameHash = nameHash;
            m_NormalizedTime = normalizedTime;
            m_Length = length;
        }

        /// <summary>The state's length in seconds.</summary>
        public float length
        {
            get { return m_Length; }
        }

        /// <summary>Loops played so far: 0.5 is half way through the first, 1.2 into the second.</summary>
        public float normalizedTime
        {
            get { return m_NormalizedTime; }
        }

        public bool IsName(string name)
        {
            return Animator.StringToHash(name) == m_NameHash;
        }
    }

    /// <summary>
    /// Bools and triggers are kept by name hash. A trigger stays set (GetBool reads it as true, as
    /// Unity's trigger parameters read) until ResetTrigger or until the animator takes it: each
    /// frame an active, enabled animator takes the oldest set trigger and enters the state of the
    /// same name. Play enters a state at once. A state's normalizedTime grows by one per second of
    /// game time (Time.deltaTime); transitions are instant. Entering and leaving a state call the
    /// StateMachineBehaviours attached to it.
    /// </summary>
    public class Animator : Behaviour
    {
        private float m_StateLength = 1f;

        private static readonly List<Animator> s_Animators = new List<Animator>();

        private readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        private readonly List<int> m_Triggers = new List<int>();
        private readonly Dictionary<int, List<StateMachineBehaviour>> m_StateBehaviours = new Dictionary<int, List<StateMachineBehaviour>>();
        private readonly Dictionary<int, int> m_ExitTransitions = new Dictionary<int, int>();
        private RuntimeAnimatorController m_Controller;

        [NonSerialized]
        private int m_StateHash;
        [NonSerialized]
        private float m_StateTime;

        static Animator()
        {
            EngineLoop.OnFrame += StepAll;
            EngineLoop.OnReset += s_Animators.Clear;
        }

        public Animator()
        {
            s_Animators.Add(this);
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                // A new controller starts over: default state, parameters cleared.
                m_Controller = value;
                m_Bools.Clear();
                m_Triggers.Clear();
                m_StateHash = 0;
                m_StateTime = 0f;
            }
        }

        /// <summary>A stable hash of the name (32-bit FNV-1a over its UTF-16 code units).</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name ?? "")
                {
                    hash = (hash ^ (byte)c) * 16777619;
                    hash = (hash ^ (byte)(c >> 8)) * 16777619;
                }
                return (int)hash;
            }
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        public void SetTrigger(int id)
        {
            if (!m_Triggers.Contains(id))
            {
                m_Triggers.Add(id);
            }
        }

        public void ResetTrigger(string name)
        {
            m_Triggers.Remove(StringToHash(name));
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public void SetBool(int id, bool value)
        {
            m_Bools[id] = value;
        }

        /// <summary>A bool's value, or whether a trigger of that name is still set.</summary>
        public bool GetBool(string name)
        {
            int id = StringToHash(name);
            bool value;
            return m_Triggers.Contains(id) || (m_Bools.TryGetValue(id, out value) && value);
        }

        /// <summary>
        /// Enters the state with this name hash from its start: the behaviours of the state left get
        /// OnStateExit, those of the state entered OnStateEnter.
        /// </summary>
        public void Play(int stateNameHash)
        {
            CallBehaviours(false);
            m_StateHash = stateNameHash;
            m_StateTime = 0f;
            CallBehaviours(true);
        }

        /// <summary>
        /// Not Unity API (the controller asset holds this): attaches a behaviour to the named state.
        /// </summary>
        public void AddStateBehaviour(string stateName, StateMachineBehaviour behaviour)
        {
            int hash = StringToHash(stateName);
            if (!m_StateBehaviours.ContainsKey(hash))
            {
                m_StateBehaviours[hash] = new List<StateMachineBehaviour>();
            }
            m_StateBehaviours[hash].Add(behaviour);
        }

        /// <summary>
        /// Not Unity API (the controller asset holds this): a transition with exit time, so the state
        /// named from moves on to the state named to when its clip ends.
        /// </summary>
        public void AddExitTransition(string from, string to)
        {
            m_ExitTransitions[StringToHash(from)] = StringToHash(to);
        }

        /// <summary>
        /// Not Unity API (the controller asset holds this): the length in seconds of the clip that
        /// each state of this animator plays, one second unless set.
        /// </summary>
        public void SetClipLength(float seconds)
        {
            m_StateLength = seconds;
        }

        private void CallBehaviours(bool enter)
        {
            List<StateMachineBehaviour> behaviours;
            if (!m_StateBehaviours.TryGetValue(m_StateHash, out behaviours))
            {
                return;
            }
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour behaviour in behaviours.ToArray())
            {
                try
                {
                    if (enter)
                    {
                        behaviour.OnStateEnter(this, info, 0);
                    }
                    else
                    {
                        behaviour.OnStateExit(this, info, 0);
                    }
                }
                catch (Exception ex)
                {
                    EngineLoop.Report(ex);
                }
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_StateHash, m_StateTime / m_StateLength, m_StateLength);
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        private void Step(float deltaTime)
        {
            if (m_Triggers.Count > 0)
            {
                int trigger = m_Triggers[0];
                m_Triggers.RemoveAt(0);
                Play(trigger);
                return;
            }
            m_StateTime += deltaTime;
            int next;
            if (m_StateTime >= m_StateLength && m_ExitTransitions.TryGetValue(m_StateHash, out next))
            {
                Play(next);
            }
        }

        private static void StepAll()
        {
            for (int i = s_Animators.Count - 1; i >= 0; i--)
            {
                if (s_Animators[i] == null)
                {
                    s_Animators.RemoveAt(i);
                }
            }
            foreach (Animator animator in s_Animators.ToArray())
            {
                if (animator.isActiveAndEnabled)
                {
                    animator.Step(Time.deltaTime);
                }
            }
        }
    }
}
