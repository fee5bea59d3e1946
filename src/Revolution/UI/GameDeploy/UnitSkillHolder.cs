/*
 * A selectable skill entry on a unit card. Load fills the base icon and texts, rewires the button
 * to one toggle handler and starts deselected. Selecting passes m_SkillID to the card given by
 * SetCard.
 */
using Revolution.Game.GameTalents;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Revolution.UI.GameDeploy
{
    public class UnitSkillHolder : UnitSkillHolderBase
    {
        private Button m_Button;
        private UnitCard m_Card;

        [SerializeField]
        private GameObject m_SelectedButton;

        private int m_SkillID;

        public bool Selected { get; private set; }

        /// <summary>
        /// Only stored for callers; the click reports m_SkillID, not TalentID.
        /// </summary>
        public int TalentID { get; private set; }

        internal override void Load(TalentInfo info)
        {
            base.Load(info);

            m_Button = GetComponent<Button>();
            // Drops every listener, editor-assigned ones included, so repeated Load calls leave
            // only the toggle.
            m_Button.onClick.RemoveAllListeners();
            m_Button.onClick.AddListener(AquireSkill);
            Selected = false;
            SetSelected(Selected);
        }

        public void SetCard(UnitCard card)
        {
            this.m_Card = card;
        }

        public void SetTalentID(int id)
        {
            TalentID = id;
        }

        public void SetSkillID(int id)
        {
            this.m_SkillID = id;
        }

        public void SetSelected(bool selected)
        {
            Selected = selected;

            m_SelectedButton.SetActive(selected);
        }

        /// <summary>
        /// The click toggles Selected and its highlight, and a click that deselects calls nothing
        /// on the card. SetCard must be called first, or selecting throws.
        /// </summary>
        private void AquireSkill()
        {
            SetSelected(!Selected);

            if (Selected == true)
            {
                m_Card.SelectSkill(m_SkillID);
            }
        }
    }
}
