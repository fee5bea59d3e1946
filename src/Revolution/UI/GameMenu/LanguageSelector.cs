/*
 * Cycles the game language through every language the localization manager lists. The index is
 * kept in save data bound under "current_language_data", so the choice persists, and Awake applies
 * the stored index straight away.
 */
using I2.Loc;
using Revolution.Game;
using System;
using UnityEngine;
using UnityEngine.Analytics;

namespace Revolution.UI.GameMenu
{
    public class LanguageSelector : MonoBehaviour
    {
        [Serializable]
        class LanguageData
        {
            public int m_LanguageIndex;
        }

        public Localize m_CurrentLanguage;
        string[] m_TotalLangs;
        LanguageData m_Lang;

        private void Awake()
        {
            m_TotalLangs = LocalizationManager.GetAllLanguages().ToArray();
            m_Lang = GameManager.Instance.SaveManager.BindData<LanguageData>("current_language_data");
            SetLanguage();
        }

        public void NextLanguage()
        {
            // Wraps forward; with 5 languages, index 4 becomes 0.
            m_Lang.m_LanguageIndex = (m_Lang.m_LanguageIndex + 1) % m_TotalLangs.Length;
            SetLanguage();
        }

        public void PreviousLanguage()
        {
            // Adding the length before the modulo keeps the result non-negative; with 5 languages,
            // index 0 becomes 4.
            m_Lang.m_LanguageIndex = (m_Lang.m_LanguageIndex - 1 + m_TotalLangs.Length) % m_TotalLangs.Length;
            SetLanguage();
        }

        /// <summary>
        /// Each call saves all data and sends a language analytics event, including the call from
        /// Awake.
        /// </summary>
        public void SetLanguage()
        {
            LocalizationManager.CurrentLanguage = m_TotalLangs[m_Lang.m_LanguageIndex];
            GameManager.Instance.SaveManager.SaveData();


            AnalyticsEvent.Custom("Options_Language_Port", new System.Collections.Generic.Dictionary<string, object>()
            {
                ["language"] = LocalizationManager.CurrentLanguage
            });

        }
    }
}
