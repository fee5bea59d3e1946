/*
 * Chooses and plays the cinematic configured for a game event and mission, then runs the caller's
 * callback. Awake registers this controller on GameManager and OnDestroy clears it. TriggerEvent
 * picks the first matching CinematicData. InGame entries instantiate their Cinematic prefab and
 * chain through m_StartNext, while Movie entries run a coroutine that shows the clip on a scene
 * camera for a fixed time. With no match the callback runs at once, so callers can continue
 * through it either way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using Revolution.Game.Data;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Video;

namespace Revolution.Game.Cinematics
{
    /// <summary>
    /// Represents a script to prepare and trigger cinematics such as animations and movies
    /// </summary>
    public class CinematicController : MonoBehaviour
    {

        /// <summary>
        /// Represents event cinematic
        /// </summary>
        public enum EventType
        {
            MAP_SELECTION,
            AFTER_DEPLOY,
            WIN_LEVEL,
        }

        [SerializeField]
        private List<CinematicData> m_Cinematics;

        void Awake()
        {
            GameManager.Instance.Cinematic = this;
        }

        void OnDestroy()
        {
            // The implicit Unity bool check skips the reset once the manager itself has been
            // destroyed.
            if (GameManager.Instance)
            {
                GameManager.Instance.Cinematic = null;
            }
        }

        public void TriggerEvent(EventType type, MissionData missionData, Action callback = null)
        {
            // DefaultIfEmpty(null) gives one null for an empty list, which the null test drops, so
            // no entries yields null; with two entries for the same type and mission, the earlier
            // one in the list wins.
            var cinematic = m_Cinematics.DefaultIfEmpty(null).Where(c => c != null && c.m_Type == type && c.m_Mission == missionData).FirstOrDefault();
            if (cinematic != null)
            {
                PlayCinematic(cinematic, callback);
            }
            else if (callback != null)
            {
                callback();
            }
        }

        private void PlayCinematic(CinematicData data, Action callback)
        {
            if (data.m_cinematicType == CinematicData.CinematicType.InGame)
            {
                var cinematic = InstantiateCinematic(data);
                if (data.m_StartNext != null)
                {
                    // Each link runs the next when its Cinematic finishes and passes the original
                    // callback on, so for A -> B -> C the caller's callback fires only after C
                    // ends.
                    cinematic.m_Callback = () =>
                    {
                        PlayCinematic(data.m_StartNext, callback);
                    };
                }
                else
                {
                    cinematic.m_Callback = callback;
                }
            }
            else
            {
                StartCoroutine(PlayCinematicRoutine(data, callback));
            }
        }

        private System.Collections.IEnumerator PlayCinematicRoutine(CinematicData data, Action callback)
        {
            float volume = MasterAudio.PlaylistMasterVolume;
            MasterAudio.FadeAllPlaylistsToVolume(0, 0.2f);

            AnalyticsEvent.CutsceneStart(data.name);
            SoundController.SoundData soundData = VolumeHelper.SoundData;
            // Missing sound data counts as unmuted; ApplyMute(true) before the movie and
            // ApplyMute(false) after it are applied only when the saved state is unmuted.
            bool soundIsMuted = soundData == null ? false : soundData.m_IsMuted;
            if (!soundIsMuted)
            {
                VolumeHelper.ApplyMute(!soundIsMuted);
            }

            Camera camera = FindObjectOfType<Camera>();
            GameObject camgo = camera.gameObject;
            VideoPlayer videoPlayer = camgo.AddComponent<VideoPlayer>();
            AudioSource audioSource = camgo.AddComponent<AudioSource>();
            videoPlayer.playOnAwake = false;
            videoPlayer.renderMode = VideoRenderMode.CameraNearPlane;
            videoPlayer.targetCameraAlpha = 1f;
            videoPlayer.clip = data.m_Movie;
            videoPlayer.isLooping = false;
            videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
            videoPlayer.SetTargetAudioSource(0, audioSource);

            videoPlayer.Play();
            // The movie is timed by m_MovieDuration, not by the clip end, and is stopped if it is
            // still playing.
            yield return new WaitForSeconds(data.m_MovieDuration);
            if (videoPlayer.isPlaying)
            {
                videoPlayer.Stop();
            }
            Destroy(videoPlayer);
            Destroy(audioSource);

            // The callback runs before the mute state and music volume are restored.
            if (callback != null)
            {
                callback();
            }

            if (!soundIsMuted)
            {
                VolumeHelper.ApplyMute(soundIsMuted);
            }
            MasterAudio.FadeAllPlaylistsToVolume(volume, 0.5f);
        }

        private Cinematic InstantiateCinematic(CinematicData data)
        {
            var cinematic = GameObject.Instantiate<Cinematic>(data.m_CinematicPrefab);
            cinematic.SetData(data);
            return cinematic;
        }

    }
}
