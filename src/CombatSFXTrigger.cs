/*
 * When enabled, starts a coroutine that plays the named MasterAudio sound after m_Delay seconds,
 * and asks the linked UI trigger for the win or lose report sound according to m_isVictory. When
 * disabled, it can first fade the named sound out over 0.1 s, then stops the mission report sound
 * on the UI trigger.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

public class CombatSFXTrigger : MonoBehaviour
{
    public string m_SFXName;
    public float m_Delay = 0.0f;
    [SerializeField]
    private bool m_FadeOnDisable = false;

    public UISFXTrigger m_sfxTrigger;
    public bool m_isVictory = true;

    private void OnEnable()
    {
        // Unity stops this coroutine if the GameObject is deactivated, so a delayed sound that has
        // not started yet never plays.
        StartCoroutine(PlayWithDelay(m_Delay));

        if (m_isVictory) {
            m_sfxTrigger.TriggerReportWin();
        }
        else {
            m_sfxTrigger.TriggerReportLose();
        }
    }

    public void InterruptAudioFX() {
        if (m_isVictory) {
            m_sfxTrigger.Stop("UIMessageMissionReport");
        }
        else {
            m_sfxTrigger.Stop("UIMessageMissionReport");
        }
    }

    void OnDisable()
    {
        if (m_FadeOnDisable)
        {
            // Runs before InterruptAudioFX, so the named sound begins its 0.1 s fade before the
            // report sound is stopped.
            MasterAudio.FadeOutAllOfSound(m_SFXName, 0.1f);
        }
        InterruptAudioFX();
    }

    private IEnumerator PlayWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        MasterAudio.PlaySound(m_SFXName);
    }
}
