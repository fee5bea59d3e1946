/*
 * Pooled HUD arrow that tracks an AutoController on screen. Init binds the HUD controller and
 * marks the arrow free. Setup claims it for one AutoController, stores the arrow on that
 * controller and hides it. FreeArrow clears the target and returns it to the pool. While the arrow
 * is active, Update projects the target's world position to HUD coordinates every frame, so Show
 * needs a target assigned by Setup first.
 */
using Revolution.Game.Unit;
using Revolution.UI.GameCombat;
using TMPro;
using UnityEngine;

namespace Revolution.Game.UI
{
    public class UIEmptyAutoArrow : MonoBehaviour
    {
        #region Fields

        [SerializeField] private RectTransform m_RectTransform;
        [SerializeField] private TextMeshProUGUI m_TextMeshPro;
        private CombatHUDController m_CombatHUDController;
        private Transform m_Target;

        #endregion

        #region Properties

        internal bool IsAvailable { get; private set; }

        #endregion
        
        #region Public Methods

        public void Init(CombatHUDController combatHUDController)
        {
            m_CombatHUDController = combatHUDController;
            IsAvailable = true;
        }

        #endregion

        #region Internal Methods

        internal void Setup(AutoController autoController)
        {
            m_Target = autoController.transform;
            autoController.m_EmptyAutoArrow = this;
            IsAvailable = false;
            // A claimed arrow starts hidden and appears only when Show is called.
            Hide();
        }

        internal void FreeArrow()
        {
            IsAvailable = true;
            m_Target = null;
            Hide();
        }

        #endregion

        #region Private Methods

        private void Update()
        {
            // When the arrow is hidden this check skips the projection, so a cleared target is
            // never dereferenced.
            if (gameObject.activeInHierarchy)
            {
                m_RectTransform.anchoredPosition = m_CombatHUDController.AdjustPositionToResolution(m_Target.position);
            }
        }

        #endregion

        internal void Show()
        {
            gameObject.SetActive(true);
        }

        internal void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
