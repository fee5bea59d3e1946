/*
 * Fills the XP bar with current XP over the amount GameRules gives for the next level, e.g. 30 of
 * 120 fills a quarter; both are floats, so the ratio is not truncated.
 */
using UnityEngine;
using UnityEngine.UI;
using Revolution.Game.Unit;

namespace Revolution.Game.UI
{
    public class XPFillInfoComponent : UnitInfoComponent
    {
        /// <summary>
        /// to handle xp level update 
        /// </summary>
        [SerializeField]
        private Image m_XpImage;

        public override void Show(UnitController unit, InteractionData data)
        {
            float current = unit.m_UnitInfo.m_CurrentXp;
            float max = GameRules.XpToLevelUp(unit.m_UnitInfo);
            m_XpImage.fillAmount = current / max;
        }

    }
}
