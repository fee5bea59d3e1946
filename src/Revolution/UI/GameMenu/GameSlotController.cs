/*
 * Binds each slot button to the save slot at the same index when the object wakes. A count
 * mismatch only logs a warning; the loop runs over the buttons, so there must be at least as many
 * save slots as buttons.
 */
using Revolution.Game;
using Revolution.Game.SaveSystem;
using UnityEngine;
namespace Revolution.UI.GameMenu
{
    public class GameSlotController : MonoBehaviour
    {
        public SlotButton[] m_SlotsButton;
        private void Awake()
        {
            SetupSlotButton();
        }

        private void SetupSlotButton()
        {
            SaveManager saveManager = GameManager.Instance.m_SaveManager;

            var c_slotsCount = saveManager.SaveSlots.Count;
            if (c_slotsCount != m_SlotsButton.Length)
            {
                Debug.LogWarning("There is a difference between the number of slot buttons and the save slots.");
            }

            for (int i = 0; i < m_SlotsButton.Length; i++)
            {
                SlotButton slotButton = m_SlotsButton[i];
                SlotInfo info = saveManager.SaveSlots[i];
                slotButton.Setup(i, info);
            }
        }
    }
}
