/*
 * Plays a prefab's child VideoPlayer together with the prefab's own Animator for subtitles,
 * silencing music playlists meanwhile. Setup subscribes to the player's events, so Play leads to
 * Prepare, then to playback once prepared, then to hiding the load screen and starting the
 * subtitle clip once video starts. Reaching the clip end calls Finish(true). Finish restores the
 * music volume saved by Play, runs m_Callback, reports a skip to analytics when not finished, and
 * destroys the object. Setup must come before Play, and Start runs them in that order when
 * m_autoplay is set.
 */
using DarkTonic.MasterAudio;
using System;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Video;

namespace Revolution.Game.Cinematics
{
    /// <summary>
    /// Cinematic Class. Handles time-line cinematics within the game.
    /// </summary>
    public class Cinematic : MonoBehaviour
    {
        public float m_Duration;

        public bool m_autoplay = true;

        public Action m_Callback;

        public GameObject m_loadscreen;


        private VideoPlayer m_videoplayer;

        private Animator m_subtittleAnimator;

        private CinematicData m_Data;

        /// <summary>
        /// Playlist volume saved by Play and restored by Finish; it is still zero if Finish runs
        /// before Play.
        /// </summary>
        private float m_Volume;

        void Start()
        {
            Setup();

            if (m_autoplay)
            {
                Play();
            }
        }

        void Setup()
        {
            m_videoplayer = GetComponentInChildren<VideoPlayer>(true);
            m_videoplayer.started += OnVideoStarted;
            m_videoplayer.prepareCompleted += OnVideoPrepared;
            m_videoplayer.loopPointReached += OnFinish;
            m_subtittleAnimator = GetComponent<Animator>();
        }

        void OnFinish(VideoPlayer source)
        {
            Finish(true);
        }

        void OnVideoPrepared(VideoPlayer source)
        {
            m_videoplayer.Play();
        }

        void OnVideoStarted(VideoPlayer source)
        {
            m_subtittleAnimator.Play(0);
            m_loadscreen.SetActive(false);
        }

        public void Play()
        {
            m_Volume = MasterAudio.PlaylistMasterVolume;
            MasterAudio.FadeAllPlaylistsToVolume(0f, 0.2f);
            m_videoplayer.SetDirectAudioVolume(0, m_Volume);

            if (m_videoplayer != null && !m_videoplayer.isPlaying)
            {
                m_videoplayer.Prepare();
            }


        }

        public void Finish(bool finished = false)
        {
            MasterAudio.FadeAllPlaylistsToVolume(m_Volume, 0.6f);

            if (m_Callback != null)
            {
                m_Callback();
            }
            // Finish() and Finish(false) count as a skip; only the clip-end event passes true.
            if (!finished)
            {
                AnalyticsEvent.CutsceneSkip(m_Data.name);
            }
            Destroy(gameObject);
        }

        public void Finish()
        {
            Finish(false);
        }

        internal void SetData(CinematicData data)
        {
            m_Data = data;
        }
    }
}
