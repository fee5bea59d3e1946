/*
 * Fills the base unit panel with an HP bar, a level badge and a class icon, each set from the unit
 * passed to Show; the level sprite comes from the combat UI controller and the class sprite
 * straight from the unit data.
 */
using UnityEngine;
using UnityEngine.UI;
using Revolution.Game.Unit;

namespace Revolution.Game.UI
{
    public class BaseInfoComponent : UnitInfoComponent
    {
        /// <summary>
        /// to handled hp , level and class images
        /// </summary>
        [SerializeField]
        private Image m_HPFillImage;
        [SerializeField]
        private Image m_UnitLevelImage;
        [SerializeField]
        private Image m_UnitClassImage;
        public override void Show(UnitController unit, InteractionData data)
        {
            FillHPImage(unit);
            FillLevelImage(unit);
            GetClassImage(unit);
        }
        private void GetClassImage(UnitController unit)
        {
            m_UnitClassImage.sprite = unit.m_UnitData.m_ClassSprite;
        }

        private void FillHPImage(UnitController unit)
        {
            // The fill is current over max HP as floats, e.g. 30 of 120 gives 0.25; a max of zero
            // would give infinity or NaN instead of a fraction.
            m_HPFillImage.fillAmount = (float)unit.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent / (float)unit.m_UnitInfo.m_CurrentAttributeSet.m_HpMax;

        }

        private void FillLevelImage(UnitController unit)
        {
            m_UnitLevelImage.sprite = m_Controller.GetLevelSprite(unit.m_UnitInfo.m_CurrentLevel);
        }
    }
}
