using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Revolution.Game
{
    /// <summary>
    /// A button in the encyclopedia list. Clicking it passes its entry id to the action given in
    /// Init.
    /// </summary>
    public class EncyclopediaMenuButton : MonoBehaviour
    {
        [SerializeField]
        private Button m_Button;
        [SerializeField]
        private GameObject m_Highlight;
        [SerializeField]
        private Localize m_Label;

        private Action<int> m_OnSelected;

        /// <summary>
        /// Id of the entry this button shows, set by Init.
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// Call once per button: each call adds another click listener.
        /// </summary>
        public void Init(EncyclopediaEntry entry, Action<int> onSelected)
        {
            Id = (int)entry.m_Id;
            m_OnSelected = onSelected;
            m_Label.SetTerm("Encyclopedia/" + entry.m_TitleKey);
            m_Button.onClick.AddListener(Click);
            SetHighlightActive(false);
        }

        private void Click()
        {
            m_OnSelected(Id);
        }

        public void SetHighlightActive(bool active)
        {
            m_Highlight.SetActive(active);
        }

        /// <summary>
        /// Makes the button the selected one, so it is drawn pressed without a click.
        /// </summary>
        public void SetPressed()
        {
            m_Button.Select();
        }
    }
}
