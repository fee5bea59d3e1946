/*
 * Draws one deploy slot as either an empty placeholder or a unit, shown by sprite or by animator,
 * with layers for selection and a level-up notification. The controller calls Init once. After
 * that, Show, Empty, Selected and the notification methods keep the layers in step with the unit
 * held in UnitInfo. A click asks the controller to scroll to this slot's id. ResetUnit only drops
 * the data reference and leaves the visuals for a later Show or Empty to redraw.
 */
using Revolution.Game.GameMenu;
using Revolution.Game.Unit;
using Revolution.UI.GameMenu;
using UnityEngine;
using UnityEngine.UI;

namespace Revolution.UI.GameDeploy
{
    public class DeployGridButton : MonoBehaviour
    {
        public UnitInfo UnitInfo { get; private set; }

        [SerializeField]
        private GameObject m_SelectedLayer;
        [SerializeField]
        private GameObject m_EmptyLayer;
        [SerializeField]
        private Image m_UnitImage;
        [SerializeField]
        private Image m_NotificationImage;
        [SerializeField]
        private Image m_EmptyImage;
        /// <summary>
        /// Cached only inside Empty, so Init, which calls Empty, must run before Show can hand this
        /// animator a controller.
        /// </summary>
        private Animator m_UnitAnimator;
        private DeployController m_DeployController;
        [HideInInspector]
        public int m_ID;

        public void Init(DeployController deployController, int id)
        {
            Button button = GetComponentInChildren<Button>();
            button.onClick.AddListener(ScrollToUnit);
            m_ID = id;
            m_DeployController = deployController;
            Empty();
        }

        public void Empty()
        {
            UnitInfo = null;
            m_UnitImage.gameObject.SetActive(false);
            m_NotificationImage.gameObject.SetActive(false);
            m_SelectedLayer.SetActive(false);
            m_EmptyLayer.SetActive(true);
            m_EmptyImage.material = null;
            m_UnitAnimator = m_UnitImage.GetComponent<Animator>();
        }
        private void ScrollToUnit()
        {
            m_DeployController.ScrollToUnit(m_ID);
        }

        public void ResetUnit()
        {
            UnitInfo = null;
        }

        public void Show(UnitInfo unitInfo)
        {
            UnitInfo = unitInfo;
            // UnitInfo is stored even when it is null or has no data, and Empty then clears it
            // back to null.
            if (unitInfo == null || unitInfo.m_Data == null)
            {
                Empty();
                return;
            }
            // Showing a unit gives the empty image the selected material, the same one
            // Selected(true) applies.
            m_EmptyImage.material = m_DeployController.m_SelectedMaterial;

            if (unitInfo.m_Data.m_AnimatorController == null)
            {
                // A controller left from an earlier unit would play over the sprite.
                if (m_UnitAnimator)
                {
                    m_UnitAnimator.runtimeAnimatorController = null;
                }
                SetSprite(unitInfo.m_Data.m_ButtonSprite);
            }
            else
            {
                SetAnimatorController(unitInfo.m_Data.m_AnimatorController);
            }

            m_EmptyLayer.SetActive(false);
            m_NotificationImage.gameObject.SetActive(unitInfo.HasLevelUp());
        }

        internal void ClearNotification()
        {
            m_NotificationImage.gameObject.SetActive(false);
        }

        private void SetSprite(Sprite sprite)
        {
            m_UnitImage.gameObject.SetActive(true);
            m_UnitImage.sprite = sprite;
            m_EmptyLayer.SetActive(false);
        }
        private void SetAnimatorController(AnimatorOverrideController controller)
        {
            m_UnitImage.gameObject.SetActive(true);
            m_UnitAnimator.runtimeAnimatorController = controller;
        }

        public void Selected(bool active)
        {
            m_SelectedLayer.SetActive(active);
            // Deselecting sets the material to null, which returns the image to its default look.
            m_EmptyImage.material = active ? m_DeployController.m_SelectedMaterial : null;
        }

        internal void RefreshNotification(UnitInfo unitInfo)
        {
            m_NotificationImage.gameObject.SetActive(unitInfo.HasLevelUp());
        }
    }
}
