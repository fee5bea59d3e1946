/*
 * Pooled HUD arrow that marks a UnitController, with a separate placement offset for towers. Init
 * binds the HUD controller and marks the arrow free. Setup claims it for a unit, registers it
 * through SetTargetArrow and records whether the unit is a TowerController. While active, Update
 * offsets the target's world position and projects it to HUD coordinates each frame. FreeArrow
 * clears the target and hides the arrow.
 */
using Revolution.Game.Unit;
using Revolution.UI.GameCombat;
using TMPro;
using UnityEngine;

namespace Revolution.Game.UI
{
    public class UITargetArrow : MonoBehaviour
    {
        #region Fields

        [SerializeField] private RectTransform m_RectTransform;
        [SerializeField] private TextMeshProUGUI m_TextMeshPro;
        private CombatHUDController m_CombatHUDController;
        private Transform m_Target;

        private bool m_IsTower;
        private Vector3 m_TowerPosition;
        private Vector3 m_TargetPosition;

        #endregion

        #region Properties

        public bool IsAvailable { get; private set; }

        #endregion

        #region Public Methods

        public void Init(CombatHUDController combatHUDController)
        {
            m_CombatHUDController = combatHUDController;
            IsAvailable = true;
        }
        public void Setup(UnitController unitController)
        {
            m_Target = unitController.transform;
            unitController.SetTargetArrow(this);
            // Unlike FreeArrow, Setup leaves visibility as it is, so the caller decides when Show
            // runs.
            IsAvailable = false;
            // This flag picks the offset Update uses for the rest of this claim.
            m_IsTower = unitController is TowerController;
        }

        #endregion

        /// <summary>
        /// This resets the pool state before hiding, so a freed arrow can be claimed by the next
        /// Setup.
        /// </summary>
        public void FreeArrow()
        {
            IsAvailable = true;
            m_Target = null;
            Hide();
        }

        #region Private Methods

        private void Update()
        {
            if (gameObject.activeInHierarchy)
            {
                if(m_IsTower)
                {
                    // For example, a tower at (5, 0, 3) gives (4.8, 2.3, 3), which is then
                    // converted to HUD coordinates.
                    m_TowerPosition = m_Target.position + Vector3.up * 2.3f + Vector3.left * 0.2f;
                    m_RectTransform.anchoredPosition = m_CombatHUDController.AdjustPositionToResolution(m_TowerPosition);

                }
                else
                {
                    // Other units only get a 0.9 lift above their position, with no sideways
                    // shift.
                    m_TargetPosition = m_Target.position + Vector3.up * 0.9f;
                    m_RectTransform.anchoredPosition = m_CombatHUDController.AdjustPositionToResolution(m_TargetPosition);
                }
            }
        }

        #endregion

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
