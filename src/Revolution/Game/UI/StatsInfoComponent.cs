using Revolution.Game.Unit;
using TMPro;
using UnityEngine;

namespace Revolution.Game.UI
{
    /// <summary>
    /// Shows attack, luck as critical, and defense, each cut to a whole number.
    /// </summary>
    public class StatsInfoComponent : UnitInfoComponent
    {
        /// <summary>
        /// tex to handle attack
        /// </summary>
        [SerializeField]
        public TextMeshProUGUI m_Attack;

        /// <summary>
        /// text to handle critical
        /// </summary>
        [SerializeField]
        public TextMeshProUGUI m_Critical;

        /// <summary>
        /// text to handle defense
        /// </summary>
        [SerializeField]
        public TextMeshProUGUI m_Defense;

        public override void Show(UnitController unit, InteractionData data)
        {
            FillStatsValues(unit);
        }
        /// <summary>
        /// to fill stats value in the stats panel in the combat HUD
        /// </summary>
        /// <param name="unit"></param>
        private void FillStatsValues(UnitController unit)

        {
            // The "00" format pads to two digits, so 7 shows as 07; the cast drops the fraction,
            // so 7.9 also shows 07.
            m_Attack.text = ((int)unit.m_UnitInfo.CurrentStatus.m_Attack).ToString("00");
            m_Critical.text = ((int)unit.m_UnitInfo.CurrentStatus.m_Luck).ToString("00");
            m_Defense.text = ((int)unit.m_UnitInfo.CurrentStatus.m_Defense).ToString("00");
        }

    }
}
