/*
 * Keeps the saved sound settings and pushes them to MasterAudio. Each Apply method sets the
 * MasterAudio value, records it in the bound sound data and saves at once. Refresh reapplies every
 * stored value.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

namespace Revolution.Game
{
    public static class VolumeHelper
    {
        static SoundController.SoundData m_SoundData;

        /// <summary>
        /// Runs once, on first use of the class. If GameManager does not exist yet, m_SoundData
        /// stays null, and only Refresh checks for that.
        /// </summary>
        static VolumeHelper()
        {
            if (GameManager.Instance)
            {
                m_SoundData = GameManager.Instance.SaveManager.BindData<SoundController.SoundData>("current_sound_data");
            }
        }

        public static SoundController.SoundData SoundData
        {
            get
            {
                return m_SoundData;
            }
            set
            {
                m_SoundData = value;
                GameManager.Instance.SaveManager.SaveData();
            }
        }

        public static void ApplySFXVolume(float volume)
        {
            MasterAudio.MasterVolumeLevel = volume;
            m_SoundData.m_SFXVolume = volume;
            GameManager.Instance.SaveManager.SaveData();
        }

        public static void ApplyMusicVolume(float volume)
        {
            MasterAudio.PlaylistMasterVolume = volume;
            m_SoundData.m_MusicVolume = volume;
            GameManager.Instance.SaveManager.SaveData();
        }

        public static void ApplyMute(bool isMute)
        {
            if (isMute)
            {
                MasterAudio.MuteEverything();
            }
            else
            {
                MasterAudio.UnmuteEverything();
            }
            m_SoundData.m_IsMuted = isMute;
            GameManager.Instance.SaveManager.SaveData();
        }

        public static void Refresh()
        {
            // Does nothing when MasterAudio has no instance or no sound data was bound.
            if (MasterAudio.Instance && m_SoundData != null)
            {
                MasterAudio.PlaylistMasterVolume = m_SoundData.m_MusicVolume;
                MasterAudio.MasterVolumeLevel = m_SoundData.m_SFXVolume;
                if (m_SoundData.m_IsMuted) MasterAudio.MuteEverything();
                else MasterAudio.UnmuteEverything();
            }
        }
    }
}
