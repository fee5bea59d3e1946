/*
 * Base for skill entries. Load shows a talent's icon, an attribute label and a "+value" text, all
 * read from the talent's modifier StatusSet. Both helpers scan the stats in the same order
 * (attack, defense, HP, luck, move, reach) and use the first positive one, so the label and the
 * number describe the same stat.
 */
using Revolution.Game;
using Revolution.Game.GameTalents;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Revolution.UI.GameDeploy
{
    public class UnitSkillHolderBase : MonoBehaviour
    {
        [SerializeField]
        internal Image m_SkillIcon;
        [SerializeField]
        internal TextMeshProUGUI m_incrementText;
        [SerializeField]
        internal I2.Loc.Localize m_AttributeText;

        internal virtual void Load(TalentInfo info)
        {
            // Without an icon reference nothing is loaded; with one, m_AttributeText and
            // m_incrementText must be set too.
            if (m_SkillIcon)
            {
                m_SkillIcon.sprite = info.m_Data.m_Icon;
                SetAttributeField(info.m_Data.m_Modifiers, m_AttributeText);
                m_incrementText.SetText(GetModifierField(info.m_Data.m_Modifiers));
            }
        }

        /// <summary>
        /// When no stat is positive, no term is set and the label keeps its previous text.
        /// </summary>
        private void SetAttributeField(StatusSet status, I2.Loc.Localize attributeText)
        {
            if(status.m_Attack > 0)
            {
                attributeText.SetTerm("DeployCardAttributes/card_attribute_ATTACK");
            }
            else if(status.m_Defense > 0)
            {
                attributeText.SetTerm("DeployCardAttributes/card_attribute_DEFENSE");
            }
            else if(status.m_Hp > 0)
            {
                attributeText.SetTerm("DeployCardAttributes/card_attribute_HITPOINTS");
            }
            else if(status.m_Luck > 0)
            {
                attributeText.SetTerm("DeployCardAttributes/card_attribute_CRITICAL");
            }
            else if(status.m_Move > 0)
            {
                attributeText.SetTerm("DeployCardAttributes/card_attribute_MOVEMENT");
            }
            else if(status.m_Reach > 0)
            {
                attributeText.SetTerm("DeployCardAttributes/card_attribute_RANGE");
            }
        }

        /// <summary>
        /// Negative and zero values are skipped. Defense 2 with move 1 gives "+2", matching the
        /// DEFENSE label. With no positive stat the text is "+0", and "0" rounds, so 1.5 shows as
        /// "+2".
        /// </summary>
        private string GetModifierField(StatusSet status)
        {
            float value = 0f;
            if (status.m_Attack > 0)
            {
                value = status.m_Attack;
            }
            else if(status.m_Defense > 0)
            {
                value = status.m_Defense;
            }
            else if(status.m_Hp > 0)
            {
                value = status.m_Hp;
            }
            else if(status.m_Luck > 0)
            {
                value = status.m_Luck;
            }
            else if(status.m_Move > 0)
            {
                value = status.m_Move;
            }
            else if(status.m_Reach > 0)
            {
                value = status.m_Reach;
            }
            return "+" + value.ToString("0");
        }
    }
}
