/*
 * Lets the player drag a deployed unit from one grid slot to another and swap the two. Pointer
 * events arrive on different instances, so the drag state lives in static fields. OnBeginDrag on
 * the source slot records it, shows the shared drag button at the pointer and empties the source.
 * OnDrag moves that button inside a screen box, and OnDrop on another slot calls Switch. OnEndDrag
 * restores the source if no valid drop happened and then clears the shared state.
 */
using Revolution.Game.GameMenu;
using Revolution.Game.Unit;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Revolution.UI.GameDeploy
{
    public class DragOnGridDeploy : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
    {
        [SerializeField]
        private DeployController m_DeployController;
        [SerializeField]
        private DeployUI m_DeployUI;
        private DeployGridButton m_Button;

        public static GameObject m_BeginDragObject;
        public static GameObject m_HolderObject;
        private static UnitInfo m_BeginUnitInfo;
        private static bool m_IsDraging = false;
        private static bool m_IsvalidDrop;
        private Vector3 m_OldPosition;
        /// <summary>
        /// Start overwrites both bounds from the current screen size.
        /// </summary>
        public Vector2 m_MinPos = new Vector2(Screen.width * 0.1f, Screen.height * 0.3f);
        public Vector2 m_MaxPos = new Vector2(Screen.width * 5f, Screen.height * 2f);

        private void Start()
        {
            m_Button = GetComponent<DeployGridButton>();
            m_MinPos = new Vector2(Screen.width * 0.049f, Screen.height * 0.21f);
            // On a 1920×1080 screen the box runs from (94.08, 226.8) to (729.6, 864) in pixels.
            m_MaxPos = new Vector2(Screen.width * 0.38f, Screen.height * 0.8f);
        }

        private void Switch(GameObject newGO,GameObject oldGO)
        {
            var newCardButton = newGO.GetComponent<DeployGridButton>();
            var oldCardButton = oldGO.GetComponent<DeployGridButton>();
            UnitInfo draggedUnit = m_BeginUnitInfo;
            // Read before ResetUnit clears it, because it is needed to move the target's unit back
            // into the source slot.
            UnitInfo targetUnit = newCardButton.UnitInfo;
            if(draggedUnit == null || draggedUnit.m_Data == null)
            {
                return;
            }

            newCardButton.ResetUnit();
            oldCardButton.ResetUnit();

            // Both slots are removed first and then refilled. An occupied target swaps its unit
            // into the source slot, and an empty target just receives the dragged unit.
            m_DeployUI.RemoveAt(oldCardButton.m_ID);
            m_DeployUI.RemoveAt(newCardButton.m_ID);

            if (targetUnit != null && targetUnit.m_Data != null)
            {
                m_DeployUI.AddAt(oldCardButton.m_ID, targetUnit);
            }

            m_DeployUI.AddAt(newCardButton.m_ID, draggedUnit);

            m_DeployController.ClearAndAddToDeploy();
            m_DeployController.ScrollToUnit(newCardButton.m_ID);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (m_Button.UnitInfo == null || m_Button.UnitInfo.m_Data == null)
            {
                m_IsvalidDrop = false;
                m_IsDraging = false;
                m_DeployUI.m_DragButton.gameObject.SetActive(false);
                return;
            }

            m_IsDraging = true;

            // Only the first begin sets up the holder. A further begin while one is held keeps the
            // current drag.
            if (m_HolderObject == null)
            {
                m_BeginDragObject = gameObject;
                m_HolderObject = m_DeployUI.m_DragButton.gameObject;
                m_DeployUI.m_DragButton.Show(m_Button.UnitInfo);
                m_HolderObject.transform.position = Input.mousePosition;
                m_HolderObject.SetActive(true);
                m_BeginUnitInfo = m_Button.UnitInfo;
                // The source slot is emptied while its unit travels with the drag button.
                m_DeployUI.SetEmpty(m_Button);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!m_IsDraging)
            {
                return;
            }
            Vector3 pos = Input.mousePosition;
            // Outside the box the button stays at the last in-bounds position and the drop is
            // marked invalid.
            if (IsInBounds(pos))
            {
                m_OldPosition = pos;
                m_HolderObject.transform.position = pos;
                m_IsvalidDrop = true;
            }
            else
            {
                m_IsvalidDrop = false;
                m_HolderObject.transform.position = m_OldPosition;
            }
            // Events from the slot where the drag began clear the flag, so a drop counts as valid
            // only once OnDrop runs on a different slot.
            if(this.gameObject == m_BeginDragObject)
            {
                m_IsvalidDrop = false;
            }
        }

        private bool IsInBounds(Vector3 currentPos)
        {
            return (currentPos.x >= m_MinPos.x && currentPos.x <= m_MaxPos.x) && (currentPos.y >= m_MinPos.y && currentPos.y <= m_MaxPos.y);
        }

        public void OnDrop(PointerEventData eventData)
        {
            if (!m_IsDraging)
            {
                return;
            }
            GameObject dropGO = this.gameObject;
            if (dropGO != m_BeginDragObject)
            {
                Switch(dropGO,m_BeginDragObject);
                m_IsvalidDrop = true;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!m_IsDraging)
            {
                return;
            }

            if (!m_IsvalidDrop)
            {
                // Puts the dragged unit, held by the drag button, back on the source slot.
                m_DeployUI.Restore(m_BeginDragObject,m_DeployUI.m_DragButton.UnitInfo);
            }

            m_IsDraging = false;
            m_IsvalidDrop = false;
            m_BeginUnitInfo = null;
            m_HolderObject.SetActive(false);
            m_HolderObject = null;
        }
    }
}
