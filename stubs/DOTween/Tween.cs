// Stand-in for DOTween (DG.Tweening): tweens advance with the engine stand-in's frames.
// A tween waits its delay, starts (OnStart), sets its values each frame, then calls OnComplete
// and OnKill; Kill stops it early and calls OnKill. A tween whose target was destroyed just stops.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// Every tween runs on one timeline. GoTo sets the time counted with the delay, starts the
    /// tween once the delay has passed and applies its progress. At the end it calls OnComplete and
    /// then Die, which takes the tween out of TweenManager and calls OnKill once. A Sequence passes
    /// its local time to each part's GoTo, and its parts die with it.
    /// </summary>
    public abstract class Tween
    {
        private const float k_Epsilon = 1e-5f;

        internal float m_Delay;
        internal Ease m_Ease = Ease.OutQuad;
        internal TweenCallback m_OnStart;
        internal TweenCallback m_OnComplete;
        internal TweenCallback m_OnKill;
        internal TweenCallback<int> m_OnWaypointChange;
        internal Sequence m_Parent;

        private float m_Elapsed;
        private bool m_Started;
        private bool m_Finished;
        private bool m_Active = true;

        /// <summary>Length without the delay.</summary>
        internal abstract float Duration { get; }

        internal bool HasStarted
        {
            get { return m_Started; }
        }

        public bool IsPlaying()
        {
            return m_Active && !m_Finished;
        }

        /// <summary>Stops the tween (after jumping to its end when complete is true) and calls OnKill. Nested tweens follow their sequence.</summary>
        public void Kill(bool complete = false)
        {
            if (!m_Active || m_Parent != null)
            {
                return;
            }
            if (complete && !m_Finished)
            {
                GoTo(m_Delay + Duration);
                if (!m_Active)
                {
                    return;
                }
            }
            Die();
        }

        internal void Advance(float deltaTime)
        {
            GoTo(m_Elapsed + deltaTime);
        }

        /// <summary>Moves the tween to a time counted from its creation (delay included).</summary>
        internal void GoTo(float elapsed)
        {
            if (!m_Active || m_Finished)
            {
                return;
            }
            if (IsTargetLost())
            {
                StopSilently();
                return;
            }
            m_Elapsed = elapsed;
            if (elapsed < m_Delay)
            {
                return;
            }
            if (!m_Started)
            {
                m_Started = true;
                Startup();
                if (m_OnStart != null)
                {
                    m_OnStart();
                }
                if (!m_Active)
                {
                    return;
                }
            }
            float local = elapsed - m_Delay;
            float duration = Duration;
            bool done = local >= duration - k_Epsilon;
            Apply(local, done ? 1f : local / duration);
            if (!m_Active || m_Finished)
            {
                return;
            }
            if (done)
            {
                m_Finished = true;
                if (m_OnComplete != null)
                {
                    m_OnComplete();
                }
                if (m_Parent == null && m_Active)
                {
                    Die();
                }
            }
        }

        /// <summary>Ends the tween for good and calls OnKill once.</summary>
        internal void Die()
        {
            if (!m_Active)
            {
                return;
            }
            m_Active = false;
            TweenManager.Remove(this);
            OnDie();
            if (m_OnKill != null)
            {
                m_OnKill();
            }
        }

        private void StopSilently()
        {
            m_Finished = true;
            m_OnComplete = null;
            m_OnKill = null;
            if (m_Parent == null)
            {
                m_Active = false;
                TweenManager.Remove(this);
            }
        }

        internal virtual bool IsTargetLost()
        {
            return false;
        }

        internal virtual void Startup()
        {
        }

        internal virtual void OnDie()
        {
        }

        /// <summary>Sets the values at local time (delay excluded); t is the linear progress 0..1.</summary>
        internal abstract void Apply(float local, float t);
    }

    public class Tweener : Tween
    {
        private readonly UnityEngine.Object m_Target;
        private readonly bool m_HasTarget;
        private readonly float m_Duration;
        internal Action m_Startup;
        internal Action<float> m_Setter;

        internal Tweener(UnityEngine.Object target, float duration, Action startup, Action<float> setter)
        {
            m_Target = target;
            m_HasTarget = !ReferenceEquals(target, null);
            m_Duration = Math.Max(0f, duration);
            m_Startup = startup;
            m_Setter = setter;
        }

        internal override float Duration
        {
            get { return m_Duration; }
        }

        internal override bool IsTargetLost()
        {
            return m_HasTarget && m_Target == null;
        }

        internal override void Startup()
        {
            if (m_Startup != null)
            {
                m_Startup();
            }
        }

        internal override void Apply(float local, float t)
        {
            m_Setter(EaseCurves.Evaluate(m_Ease, t));
        }
    }

    /// <summary>Appended parts run one after another; a joined part starts with the part before it.</summary>
    public sealed class Sequence : Tween
    {
        private struct Part
        {
            public Tween Tween;
            public float Start;
        }

        private readonly List<Part> m_Parts = new List<Part>();
        private float m_LastStart;

        internal Sequence()
        {
        }

        internal override float Duration
        {
            get
            {
                float end = 0f;
                foreach (Part part in m_Parts)
                {
                    end = Math.Max(end, part.Start + part.Tween.m_Delay + part.Tween.Duration);
                }
                return end;
            }
        }

        public Sequence Append(Tween t)
        {
            return Insert(t, Duration);
        }

        public Sequence Join(Tween t)
        {
            return Insert(t, m_LastStart);
        }

        private Sequence Insert(Tween t, float start)
        {
            if (t == null || t.m_Parent != null || t.HasStarted || HasStarted)
            {
                return this;
            }
            TweenManager.Remove(t);
            t.m_Parent = this;
            m_Parts.Add(new Part { Tween = t, Start = start });
            m_LastStart = start;
            return this;
        }

        /// <summary>
        /// The sequence's own ease is never used: its parts get its local time unchanged, whereas
        /// in DOTween SetEase on a Sequence eases its whole timeline.
        /// </summary>
        internal override void Apply(float local, float t)
        {
            foreach (Part part in m_Parts.ToArray())
            {
                if (local >= part.Start)
                {
                    part.Tween.GoTo(local - part.Start);
                }
            }
        }

        internal override void OnDie()
        {
            foreach (Part part in m_Parts)
            {
                part.Tween.Die();
            }
        }
    }
}
