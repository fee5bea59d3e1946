/*
 * Routes combat arrow requests. Setup passes the HUD controller to the empty-auto arrow controller
 * and the target arrow controller. The two Give methods then forward a unit to the matching
 * controller. Setup must come before either Give call, because the target controller creates its
 * pool in Init.
 */
using UnityEngine;
using UnityEngine.UI;
using Revolution.Game.Unit;

namespace Revolution.Game.UI
{
    public class UIArrowController : MonoBehaviour
    {
        [SerializeField]
        private CombatEmptyAutoArrowController m_EmptyAutoArrowController;

        [SerializeField]
        private TargetArrowController m_TargetArrowController;

        /// <summary>
        /// Feedback objects assigned in the inspector.
        /// </summary>
        [Header("Actions Feedback references")]
        public CombatFeedback m_HealFeedback;
        public CombatFeedback m_RepairFeedback;
        public CombatFeedback m_DamageFeedback;
        public CombatFeedback m_XpFeedback;
        public CombatFeedback m_CriticalFeedback;

        public void Setup(Revolution.UI.GameCombat.CombatHUDController hubController)
        {
            m_EmptyAutoArrowController.Init(hubController);
            m_TargetArrowController.Init(hubController);
        }

        public void GiveArrowToAuto(AutoController autoController)
        {
            m_EmptyAutoArrowController.GetArrow(autoController);
        }

        public void GiveArrowToTarget(UnitController unitController)
        {
            m_TargetArrowController.GetArrow(unitController);
        }
    }
}
