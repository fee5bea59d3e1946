using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Revolution.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Revolution.Game.Dialog
{
    /// <summary>
    /// Shows a dialog as subtitles. Each entry of the dialog is a localization key whose text holds
    /// one or more lines in SubRipParser's form: "[Speaker]" or "[Speaker]/{listener,...}" and
    /// then the words, with a blank line between lines. Lines follow each other in game time, each
    /// staying up for a reading time that grows with its length.
    /// </summary>
    public class SubtitleController : MonoBehaviour
    {
        /// <summary>
        /// Shown while a dialog plays. It must not be this object, or hiding it would stop the
        /// coroutine that plays the lines.
        /// </summary>
        [SerializeField]
        private GameObject m_SubtitlePanel;
        [SerializeField]
        private TextMeshProUGUI m_SubtitleText;
        [SerializeField]
        private TextMeshProUGUI m_CharacterNameText;
        [SerializeField]
        private Image m_CharacterPortrait;

        /// <summary>
        /// Portraits by character name, as the names appear between brackets in the lines.
        /// </summary>
        [SerializeField]
        private List<DialogProfile> m_Profiles = new List<DialogProfile>();

        [Header("Reading Time")]
        [SerializeField]
        private float m_MinLineDuration = 2f;
        [SerializeField]
        private float m_SecondsPerCharacter = 0.06f;

        private void Awake()
        {
            m_SubtitlePanel.SetActive(false);
        }

        /// <summary>
        /// Plays every line of the dialog, then hides the panel and calls back with the dialog.
        /// </summary>
        public void PlaySubtitle(DialogDescriptor dialog, Action<DialogDescriptor> callback)
        {
            StartCoroutine(PlaySubtitleRoutine(dialog, callback));
        }

        private IEnumerator PlaySubtitleRoutine(DialogDescriptor dialog, Action<DialogDescriptor> callback)
        {
            m_SubtitlePanel.SetActive(true);

            foreach (var info in dialog.m_Dialogs)
            {
                string text = LocalizationManager.GetTermTranslation(info.m_Key);
                // An unknown key has no text, so it adds no line.
                if (text == null)
                {
                    Debug.LogWarning("No subtitle text for the key " + info.m_Key + " in " + dialog.m_DialogName);
                    continue;
                }

                foreach (var line in SubRipParser.Parse(text))
                {
                    ShowLine(line);
                    yield return new WaitForSeconds(LineDuration(line));
                }
            }

            m_SubtitlePanel.SetActive(false);

            if (callback != null)
            {
                callback(dialog);
            }
        }

        /// <summary>
        /// A line with no speaker shows no name and no portrait.
        /// </summary>
        private void ShowLine(SubRipParser.SubtitleLine line)
        {
            m_SubtitleText.text = line.m_Subtitle;
            m_CharacterNameText.text = line.m_CharacterName ?? string.Empty;

            DialogProfile profile = m_Profiles.Find(p => p.m_Name == line.m_CharacterName);
            if (profile != null)
            {
                m_CharacterPortrait.sprite = profile.m_Sprite;
                m_CharacterPortrait.enabled = true;
            }
            else
            {
                m_CharacterPortrait.enabled = false;
            }
        }

        private float LineDuration(SubRipParser.SubtitleLine line)
        {
            return Mathf.Max(m_MinLineDuration, line.m_Subtitle.Length * m_SecondsPerCharacter);
        }
    }
}
