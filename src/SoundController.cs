/*
 * Binds the sound settings panel to VolumeHelper. Awake copies the stored music volume, effects
 * volume and mute state into the sliders and buttons, then refreshes volumes. The public update
 * methods pass panel changes back to VolumeHelper. Nothing is applied when no stored data exists.
 */
using System;
using UnityEngine; 
using UnityEngine.UI;

public class SoundController:MonoBehaviour{
    [Serializable]
    public class SoundData{
        public float m_MusicVolume = 0.5f;
        public float m_SFXVolume = 0.5f;
        public bool m_IsMuted=false;
    }
    
    
    [SerializeField]
    private Slider m_MusicSlider;
    [SerializeField]
    private Slider m_SFXSlider;
    [SerializeField]
    private Button m_MuteOn;
    [SerializeField]
    private Button m_MuteOff;
    
    private void Awake()
    {
      ApplyData();
    }

    private void ApplyData(){
        SoundData data=Revolution.Game.VolumeHelper.SoundData;

        if(data!=null)
        {
            m_MusicSlider.value=data.m_MusicVolume;
            m_SFXSlider.value=data.m_SFXVolume;
            UpdateMute(data.m_IsMuted);
            Revolution.Game.VolumeHelper.Refresh();

        }
    }


    public void UpdateMusicVolume(float volume){
        Revolution.Game.VolumeHelper.ApplyMusicVolume(volume);
    }

    public void UpdateSFXVolume(float volume){
        Revolution.Game.VolumeHelper.ApplySFXVolume(volume);

    }

    /// <summary>
    /// The mute-on button shows while sound is on, and the mute-off button while muted; either
    /// button may be unassigned.
    /// </summary>
    public void UpdateMute(bool isMute){
        Revolution.Game.VolumeHelper.ApplyMute(isMute);
           if (m_MuteOn)
            {
                m_MuteOn.gameObject.SetActive(!isMute);
            }
            if (m_MuteOff)
            {
                m_MuteOff.gameObject.SetActive(isMute);
            }
    }
}
