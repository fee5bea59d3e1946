// Stand-in for the Unity engine (UnityEngine): particle systems and the audio source component.
// Nothing is emitted or heard; a particle system keeps whether it is playing.
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    public sealed class ParticleSystem : Component
    {
        [NonSerialized]
        private bool m_IsPlaying;

        /// <summary>Playing from Play until Stop.</summary>
        public bool isPlaying
        {
            get { return m_IsPlaying; }
        }

        /// <summary>Plays this system and, with withChildren, the systems below it.</summary>
        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Affected(withChildren))
            {
                system.m_IsPlaying = true;
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem system in Affected(withChildren))
            {
                system.m_IsPlaying = false;
            }
        }

        private ParticleSystem[] Affected(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }

    public sealed class AudioSource : Behaviour
    {
    }
}
