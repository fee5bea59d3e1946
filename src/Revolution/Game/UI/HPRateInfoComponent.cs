/*
 * Writes the unit's current and max HP into a label as "current / max", e.g. 45 and 120 give "45 /
 * 120", reusing one StringBuilder across calls.
 */
using I2.Loc;
using Revolution.Game.Unit;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Revolution.Game.UI
{
    public class HPRateInfoComponent : UnitInfoComponent
    {
        /// <summary>
        /// how HP is displayed
        /// </summary>
        private const string m_SplitText = "{0} / {1}";

        [SerializeField]
        private TextMeshProUGUI m_HPText;
        StringBuilder m_TextHP = new StringBuilder();




        public override void Show(UnitController unit, InteractionData data)
        {
            // Length and Capacity are reset so text from the previous Show does not stay in front
            // of the new values.
            m_TextHP.Length = 0;
            m_TextHP.Capacity = 0;
            m_TextHP.AppendFormat(m_SplitText, unit.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent, unit.m_UnitInfo.m_CurrentAttributeSet.m_HpMax);
            m_HPText.text = m_TextHP.ToString();

        }
    }
}
