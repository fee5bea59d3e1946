/*
 * Builds a list with one button per encyclopedia entry and shows the chosen entry's picture and
 * localized text. Create must run first, because it fills the m_Buttons list that Show,
 * SelectFirst and SelectItem walk. Show then enables only the unlocked buttons. Each selection
 * updates the content, the highlight and an analytics event. Buttons report clicks back through
 * the SelectItem callback handed to Init.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

namespace Revolution.Game
{
    public class EncyclopediaUI : MonoBehaviour
    {

        [Header("Entry Components")]
        [SerializeField]
        public Image m_EntryImage;
        [SerializeField]
        public TextMeshProUGUI m_EntryText;

        [Header("List Components")]
        [SerializeField]
        public Transform m_ListContainer;
        [SerializeField]
        public EncyclopediaMenuButton m_ListEntryButton;

        [Header("Misc")]
        [SerializeField]
        private GameObject m_StatsPanel;

        private List<EncyclopediaMenuButton> m_Buttons;
        private Encyclopedia m_Encyclopedia;

        /// <summary>
        /// Each entry gets a clone of the m_ListEntryButton template. The template itself is hidden
        /// afterwards, so only the clones appear in the list.
        /// </summary>
        internal void Create(Encyclopedia encyclopedia)
        {
            m_Encyclopedia = encyclopedia;

            m_Buttons = new List<EncyclopediaMenuButton>();
            foreach(EncyclopediaEntry entry in m_Encyclopedia.m_Entries)
            {
                CreateButton(entry);
            }

            m_ListEntryButton.gameObject.SetActive(false);
        }

        private void CreateButton(EncyclopediaEntry entry)
        {
            EncyclopediaMenuButton button = Instantiate(m_ListEntryButton);
            // Parenting each clone to the template's own parent puts it in the same layout as the
            // template.
            button.transform.SetParent(m_ListEntryButton.transform.parent);
            button.Init(entry, SelectItem);
            m_Buttons.Add(button);
        }

        private void SelectItem(int id)
        {
            // Id 0 stands for the stats view: the panel shows and the entry image and text keep
            // their old content. A negative id hides the panel and changes no content.
            m_StatsPanel.SetActive(id == 0);
            
            if(id > 0)
            {
                EncyclopediaEntry entry = m_Encyclopedia.GetById(id);
                m_EntryImage.sprite = entry.m_Image;
                m_EntryText.text = LocalizationManager.GetTermTranslation("Encyclopedia/" + entry.m_ContentKey);
            }
            
            foreach(EncyclopediaMenuButton button in m_Buttons)
            {
                // Only the button whose Id equals id stays highlighted, so a new selection clears
                // the earlier one.
                button.SetHighlightActive(button.Id == id);
            }

            AnalyticsEvent.Custom("Tutorial_Accessed_Screen", new Dictionary<string, object>()
            {
                { "screen_id", id},
            });
        }

        internal void Show(EncyclopediaManager.UnlockedEntries unlockedEntries, int id)
        {
            Show(unlockedEntries);
            SelectItem(id);
        }

        internal void Show(EncyclopediaManager.UnlockedEntries unlockedEntries)
        {
			AnalyticsEvent.Custom("Tutorial_Accessed");
			
            gameObject.SetActive(true);

            // With a null set, each button keeps whatever visibility it had before.
            if (unlockedEntries != null)
            {
                foreach (EncyclopediaMenuButton button in m_Buttons)
                {
                    button.gameObject.SetActive(unlockedEntries.m_Entries.Contains(button.Id));
                }
            }
        }

        public void SelectFirst(EncyclopediaManager.UnlockedEntries unlockedEntries)
        {
            if(unlockedEntries != null && unlockedEntries.m_Entries.Count > 0)
            {
                // The first id in the unlocked list is chosen. For example, [3, 7] selects 3 and
                // marks button 3 as pressed.
                int entryId = unlockedEntries.m_Entries[0];
                SelectItem(entryId);
                foreach (EncyclopediaMenuButton button in m_Buttons)
                {
                    if(button.Id == entryId)
                    {
                        button.SetPressed();
                    }
                }
            }
        }
    }
}
