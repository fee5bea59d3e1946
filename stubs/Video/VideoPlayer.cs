// Stand-in for Unity's video player (UnityEngine.Video): nothing is drawn or heard; a VideoPlayer
// plays its clip for the clip's length in game time with the engine stand-in's frames and raises
// prepareCompleted, started and loopPointReached as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public enum VideoRenderMode
    {
        /// <summary>
        /// Only the two camera modes are defined here, unlike Unity, whose enum also has
        /// RenderTexture, MaterialOverride and APIOnly.
        /// </summary>
        CameraFarPlane = 0,
        CameraNearPlane = 1
    }

    public enum VideoAudioOutputMode
    {
        /// <summary>
        /// Only these two outputs exist here, unlike Unity, whose enum also has None and APIOnly.
        /// </summary>
        AudioSource = 1,
        Direct = 2
    }

    /// <summary>A video asset; only its length (in seconds) matters here.</summary>
    public class VideoClip : Object
    {
        /// <summary>
        /// A writable field in this stub, so tests can set the clip's length directly, unlike
        /// Unity, where VideoClip.length is a read-only property taken from the imported asset.
        /// </summary>
        public double length;
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private const double k_Epsilon = 1e-6;
        private static readonly List<VideoPlayer> s_Running = new List<VideoPlayer>();

        [SerializeField]
        private VideoClip m_Clip;
        [SerializeField]
        private bool m_PlayOnAwake = true;
        [SerializeField]
        private bool m_IsLooping;
        [SerializeField]
        private VideoRenderMode m_RenderMode = VideoRenderMode.CameraFarPlane;
        [SerializeField]
        private float m_TargetCameraAlpha = 1f;
        [SerializeField]
        private VideoAudioOutputMode m_AudioOutputMode = VideoAudioOutputMode.Direct;
        [SerializeField]
        private AudioSource[] m_TargetAudioSources = new AudioSource[0];
        [SerializeField]
        private float[] m_DirectAudioVolumes = new float[0];

        [NonSerialized]
        private bool m_Preparing;
        [NonSerialized]
        private bool m_Prepared;
        [NonSerialized]
        private bool m_Playing;
        [NonSerialized]
        private bool m_StartRaised;
        [NonSerialized]
        private bool m_AwakePlayPending;
        [NonSerialized]
        private int m_RequestFrame;
        [NonSerialized]
        private double m_Time;

        static VideoPlayer()
        {
            EngineLoop.OnFrame += OnFrame;
            EngineLoop.OnReset += () => s_Running.Clear();
        }

        public event EventHandler started;

        public event EventHandler prepareCompleted;

        public event EventHandler loopPointReached;

        public VideoClip clip
        {
            get { return m_Clip; }
            set
            {
                if (m_Clip != value && (m_Playing || m_Preparing || m_Prepared))
                {
                    // A new clip ends the old one's playback; it has to be prepared again.
                    Stop();
                }
                m_Clip = value;
            }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        public bool isLooping
        {
            get { return m_IsLooping; }
            set { m_IsLooping = value; }
        }

        public VideoRenderMode renderMode
        {
            get { return m_RenderMode; }
            set { m_RenderMode = value; }
        }

        public float targetCameraAlpha
        {
            get { return m_TargetCameraAlpha; }
            set { m_TargetCameraAlpha = value; }
        }

        public VideoAudioOutputMode audioOutputMode
        {
            get { return m_AudioOutputMode; }
            set { m_AudioOutputMode = value; }
        }

        /// <summary>True from Play until Stop, or until the end of a clip that does not loop.</summary>
        public bool isPlaying
        {
            get { return m_Playing; }
        }

        public bool isPrepared
        {
            get { return m_Prepared; }
        }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
            if (trackIndex >= m_TargetAudioSources.Length)
            {
                Array.Resize(ref m_TargetAudioSources, trackIndex + 1);
            }
            m_TargetAudioSources[trackIndex] = source;
        }

        public AudioSource GetTargetAudioSource(ushort trackIndex)
        {
            return trackIndex < m_TargetAudioSources.Length ? m_TargetAudioSources[trackIndex] : null;
        }

        public void SetDirectAudioVolume(ushort trackIndex, float volume)
        {
            if (trackIndex >= m_DirectAudioVolumes.Length)
            {
                int oldLength = m_DirectAudioVolumes.Length;
                Array.Resize(ref m_DirectAudioVolumes, trackIndex + 1);
                for (int i = oldLength; i < m_DirectAudioVolumes.Length; i++)
                {
                    m_DirectAudioVolumes[i] = 1f;
                }
            }
            m_DirectAudioVolumes[trackIndex] = volume;
        }

        public float GetDirectAudioVolume(ushort trackIndex)
        {
            return trackIndex < m_DirectAudioVolumes.Length ? m_DirectAudioVolumes[trackIndex] : 1f;
        }

        /// <summary>Readies the clip; prepareCompleted follows on the next frame.</summary>
        public void Prepare()
        {
            if (m_Prepared || m_Preparing || !HasClip())
            {
                return;
            }
            m_Preparing = true;
            Request();
        }

        /// <summary>Starts playback (preparing first when needed); started follows on the next frame.</summary>
        public void Play()
        {
            m_AwakePlayPending = false;
            if (m_Playing || !HasClip())
            {
                return;
            }
            m_Playing = true;
            m_StartRaised = false;
            m_Time = 0;
            if (!m_Prepared)
            {
                m_Preparing = true;
            }
            Request();
        }

        public void Stop()
        {
            m_Playing = false;
            m_Preparing = false;
            m_Prepared = false;
            m_StartRaised = false;
            m_AwakePlayPending = false;
            m_Time = 0;
            s_Running.Remove(this);
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake)
            {
                m_AwakePlayPending = true;
                Request();
            }
        }

        private void OnDisable()
        {
            Stop();
        }

        private bool HasClip()
        {
            if (m_Clip == null)
            {
                Debug.LogWarning("VideoPlayer '" + name + "' has no clip to play.");
                return false;
            }
            return true;
        }

        private void Request()
        {
            m_RequestFrame = Time.frameCount;
            if (!s_Running.Contains(this))
            {
                s_Running.Add(this);
            }
        }

        private static void OnFrame()
        {
            foreach (VideoPlayer player in s_Running.ToArray())
            {
                player.Advance(Time.deltaTime);
            }
        }

        private void Advance(double deltaTime)
        {
            if (this == null)
            {
                s_Running.Remove(this);
                return;
            }
            if (!isActiveAndEnabled || Time.frameCount <= m_RequestFrame)
            {
                return;
            }
            if (m_AwakePlayPending)
            {
                m_AwakePlayPending = false;
                if (m_PlayOnAwake && !m_Playing && m_Clip != null)
                {
                    m_Playing = true;
                    m_StartRaised = false;
                    m_Time = 0;
                    m_Preparing = !m_Prepared;
                }
            }
            if (m_Preparing)
            {
                m_Preparing = false;
                m_Prepared = true;
                if (prepareCompleted != null)
                {
                    prepareCompleted(this);
                }
                if (this == null || Time.frameCount <= m_RequestFrame)
                {
                    return;
                }
            }
            if (m_Playing && !m_StartRaised)
            {
                m_StartRaised = true;
                m_Time = 0;
                if (started != null)
                {
                    started(this);
                }
            }
            else if (m_Playing)
            {
                m_Time += deltaTime;
                double length = m_Clip != null ? m_Clip.length : 0;
                if (m_Time >= length - k_Epsilon)
                {
                    if (m_IsLooping)
                    {
                        m_Time = length > 0 ? m_Time % length : 0;
                    }
                    else
                    {
                        m_Playing = false;
                        m_StartRaised = false;
                        m_Time = 0;
                    }
                    if (loopPointReached != null)
                    {
                        loopPointReached(this);
                    }
                }
            }
            if (this != null && !m_Playing && !m_Preparing && !m_AwakePlayPending)
            {
                s_Running.Remove(this);
            }
        }
    }
}
