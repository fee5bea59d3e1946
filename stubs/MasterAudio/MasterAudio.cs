// Stand-in for Master Audio (DarkTonic.MasterAudio): nothing is heard; it keeps what plays (the
// playlist and its clip, the sounds played and those still playing, the volumes, mute) so the host
// and the tests can read it. Fades run with the engine stand-in's frames in unscaled time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    /// <summary>
    /// Master Audio calls are recorded here in static state rather than played. Sounds go into a
    /// played list and a still-playing list, playlist calls set the current playlist and clip, and
    /// EngineLoop's frame handler counts down sound and playlist fades by unscaled time.
    /// EngineLoop.Reset clears all of this, though the playlist fade's start, target and length
    /// keep their last values. A playlist must be added with AddPlaylist before StartPlaylist or
    /// GrabPlaylist can find its songs.
    /// </summary>
    public class MusicSetting
    {
        public string songName;
    }

    public class MasterAudio : MonoBehaviour
    {
        public class Playlist
        {
            public string playlistName;
            public List<MusicSetting> MusicSettings = new List<MusicSetting>();
        }

        private class PlayingSound
        {
            public string Name;
            public bool Fading;
            public float FadeLeft;
        }

        private static MasterAudio s_Instance;
        private static readonly Dictionary<string, Playlist> s_Playlists = new Dictionary<string, Playlist>();
        private static readonly List<string> s_PlayedSounds = new List<string>();
        private static readonly List<PlayingSound> s_PlayingSounds = new List<PlayingSound>();
        private static float s_MasterVolume = 1f;
        private static float s_PlaylistMasterVolume = 1f;
        private static float s_PlaylistVolume = 1f;
        private static float s_PlaylistFadeFrom = 1f;
        private static float s_PlaylistFadeTo = 1f;
        private static float s_PlaylistFadeTime;
        private static float s_PlaylistFadeLeft;
        private static bool s_Muted;

        static MasterAudio()
        {
            EngineLoop.OnFrame += OnFrame;
            EngineLoop.OnReset += OnReset;
        }

        public static MasterAudio Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = FindObjectOfType<MasterAudio>();
                }
                return s_Instance;
            }
        }

        public static float MasterVolumeLevel
        {
            get { return s_MasterVolume; }
            set { s_MasterVolume = value; }
        }

        public static float PlaylistMasterVolume
        {
            get { return s_PlaylistMasterVolume; }
            set { s_PlaylistMasterVolume = value; }
        }

        #region Reading (stand-in only)

        /// <summary>Registers a playlist as the scene's Master Audio set-up would hold it.</summary>
        public static void AddPlaylist(string name, params string[] songs)
        {
            Playlist playlist = new Playlist { playlistName = name };
            foreach (string song in songs)
            {
                playlist.MusicSettings.Add(new MusicSetting { songName = song });
            }
            s_Playlists[name] = playlist;
        }

        /// <summary>Every sound group played, in order.</summary>
        public static IReadOnlyList<string> PlayedSounds
        {
            get { return s_PlayedSounds; }
        }

        /// <summary>The sounds still playing (not stopped, not faded out), in the order they started.</summary>
        public static IReadOnlyList<string> PlayingSounds
        {
            get { return s_PlayingSounds.ConvertAll(s => s.Name); }
        }

        public static string CurrentPlaylist { get; private set; }

        public static string CurrentClip { get; private set; }

        /// <summary>The playlists' own volume, which FadeAllPlaylistsToVolume moves.</summary>
        public static float PlaylistVolume
        {
            get { return s_PlaylistVolume; }
        }

        public static bool IsMuted
        {
            get { return s_Muted; }
        }

        #endregion

        #region Sounds

        /// <summary>
        /// Only the sound group's name is used and no audio plays, unlike Master Audio, which plays
        /// the group at the given volume, pitch and delay; every other argument is ignored.
        /// </summary>
        public static void PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f,
            string variationName = null, double? timeToSchedulePlay = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
        {
            s_PlayedSounds.Add(sType);
            s_PlayingSounds.Add(new PlayingSound { Name = sType });
        }

        public static void StopAllOfSound(string sType)
        {
            s_PlayingSounds.RemoveAll(s => s.Name == sType);
        }

        public static void FadeOutAllOfSound(string sType, float fadeTime)
        {
            if (fadeTime <= 0f)
            {
                StopAllOfSound(sType);
                return;
            }
            foreach (PlayingSound sound in s_PlayingSounds)
            {
                if (sound.Name == sType && (!sound.Fading || sound.FadeLeft > fadeTime))
                {
                    sound.Fading = true;
                    sound.FadeLeft = fadeTime;
                }
            }
        }

        public static void MuteEverything()
        {
            // Only a flag is set here, while Master Audio silences its audio; nothing else in this
            // stub reads the flag.
            s_Muted = true;
        }

        public static void UnmuteEverything()
        {
            s_Muted = false;
        }

        #endregion

        #region Playlists

        /// <summary>Starts the playlist from its first song.</summary>
        public static void StartPlaylist(string playlistName)
        {
            CurrentPlaylist = playlistName;
            Playlist playlist;
            s_Playlists.TryGetValue(playlistName, out playlist);
            CurrentClip = playlist != null && playlist.MusicSettings.Count > 0 ? playlist.MusicSettings[0].songName : null;
        }

        /// <summary>Plays the named song of the current playlist.</summary>
        public static void TriggerPlaylistClip(string playlistControllerName, string clipName)
        {
            CurrentClip = clipName;
        }

        /// <summary>Null (with an error) for a playlist that was not set up, as Master Audio answers.</summary>
        public static Playlist GrabPlaylist(string playlistName)
        {
            Playlist playlist;
            if (!s_Playlists.TryGetValue(playlistName, out playlist))
            {
                Debug.LogError("Could not find Playlist '" + playlistName + "'.");
            }
            return playlist;
        }

        public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime)
        {
            if (fadeTime <= 0f)
            {
                s_PlaylistVolume = targetVolume;
                s_PlaylistFadeLeft = 0f;
                return;
            }
            s_PlaylistFadeFrom = s_PlaylistVolume;
            s_PlaylistFadeTo = targetVolume;
            s_PlaylistFadeTime = fadeTime;
            s_PlaylistFadeLeft = fadeTime;
        }

        #endregion

        #region Frames

        private void Awake()
        {
            if (s_Instance == null)
            {
                s_Instance = this;
            }
        }

        private static void OnFrame()
        {
            float deltaTime = Time.unscaledDeltaTime;
            if (s_PlaylistFadeLeft > 0f)
            {
                s_PlaylistFadeLeft = Math.Max(0f, s_PlaylistFadeLeft - deltaTime);
                float t = 1f - s_PlaylistFadeLeft / s_PlaylistFadeTime;
                s_PlaylistVolume = s_PlaylistFadeFrom + (s_PlaylistFadeTo - s_PlaylistFadeFrom) * t;
            }
            foreach (PlayingSound sound in s_PlayingSounds)
            {
                if (sound.Fading)
                {
                    sound.FadeLeft -= deltaTime;
                }
            }
            s_PlayingSounds.RemoveAll(s => s.Fading && s.FadeLeft <= 1e-6f);
        }

        private static void OnReset()
        {
            s_Instance = null;
            s_Playlists.Clear();
            s_PlayedSounds.Clear();
            s_PlayingSounds.Clear();
            s_MasterVolume = 1f;
            s_PlaylistMasterVolume = 1f;
            s_PlaylistVolume = 1f;
            s_PlaylistFadeLeft = 0f;
            s_Muted = false;
            CurrentPlaylist = null;
            CurrentClip = null;
        }

        #endregion
    }
}
