/*
 * Shows one save slot as either a new-game view or a continue view with act and mission labels,
 * and handles selecting or deleting it. Setup must run first to store the index and SlotInfo;
 * OnEnable then redraws from that SlotInfo each time the object is shown. Selecting loads the
 * slot, saves everything and sends a menu event with the slot index. Deleting goes through a
 * confirmation popup.
 */
using System.Collections;
using TortaRia.Core;
using TortaRia.Core.Messaging;
using TortaRia.Core.Messaging.EventSystem;
using Revolution.Game;
using Revolution.Game.Messaging;
using Revolution.Game.SaveSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace Revolution.UI.GameMenu
{
    /// <summary>
    /// Componente para controlar los slots de guardado 
    /// </summary>
    public class SlotButton : MonoBehaviour
    {
        private int m_SlotIndex;
        private SlotInfo m_SlotInfo;
        private Button m_MainButton;
        public Localize m_MissionDetailLabel;

        public Transform m_NewGame;
        public Transform m_ContinueSlot;
        public TextMeshProUGUI m_ActLabel;
        public GameObject m_DeleteConfirmation;
        public GameObject m_DeleteButton;

        private void Awake()
        {
            m_MainButton = GetComponent<Button>();
        }

        private void OnEnable()
        {
            // Skipped before Setup, while no SlotInfo is stored.
            if (m_SlotInfo != null)
            {
                UpdateInfo();
            }
        }

        public void Setup(int slotIndex, SlotInfo slotInfo)
        {
            m_SlotIndex = slotIndex;
            m_SlotInfo = slotInfo;

            UpdateInfo();
        }


        private void UpdateInfo()
        {
            if (m_SlotInfo.m_Empty)
            {
                DisplayNewGame(true);
                DisplaySlotInfo(false);
            }
            else
            {
                DisplayNewGame(false);
                DisplaySlotInfo(true);
                PopulateSlotInfo();
            }
        }

        /// <summary>
        /// Selecciona el slot y carga los datos
        /// </summary>
        public  void SlotSelected()
        {
            // The main button is disabled so the slot cannot be selected twice. Only the delete
            // cancel and confirm paths turn it back on.
            m_MainButton.interactable = false;

            GameManager.Instance.m_SaveManager.LoadSlotData(m_SlotIndex);
            GameManager.Instance.m_SaveManager.SaveAll();

            MessagingManager.Instance.DispatchEvent("Menu", MenuEvent.SLOT_SELECTED, new SimpleEvent(m_SlotIndex));
        }

        private void DisplayNewGame(bool display)
        {
            m_NewGame.gameObject.SetActive(display);
        }

        private void DisplaySlotInfo(bool display)
        {
            m_ContinueSlot.gameObject.SetActive(display);
        }


        /// <summary>
        /// Carga los datos del slot de guardado
        /// </summary>
        private void PopulateSlotInfo()
        {
            string actString = LocalizationManager.GetTermTranslation("StartMenu/saveslot_act_label");
            actString = actString.Replace("{0}", m_SlotInfo.m_LastChapterID.ToString());
            m_ActLabel.text = actString;
            // The :00 format pads the mission id; chapter 1, mission 3 gives
            // "LevelNames-Chapter1/level03".
            m_MissionDetailLabel.SetTerm($"LevelNames-Chapter{m_SlotInfo.m_LastChapterID}/level{m_SlotInfo.m_LastMissionID:00}");

        }

        public void ShowConfirmationPopup()
        {
            m_DeleteConfirmation.gameObject.SetActive(true);
            DisplaySlotInfo(false);
            m_MainButton.interactable = false;
        }

        public void CancelSlotDelete()
        {
            m_DeleteConfirmation.gameObject.SetActive(false);
            DisplaySlotInfo(true);
            m_MainButton.interactable = true;
        }

        public void ConfirmSlotDelete()
        {
            // The slot data is deleted at once, but the continue view stays visible for 0.35 s
            // before the routine swaps it for the new-game view. m_SlotInfo itself is not changed
            // here.
            StartCoroutine(DisplayNewGameRoutine());
            DisplaySlotInfo(true);
            m_DeleteConfirmation.gameObject.SetActive(false);
            m_MainButton.interactable = true;
            GameManager.Instance.m_SaveManager.DeleteSlotData(m_SlotIndex);
        }

        IEnumerator DisplayNewGameRoutine()
        {
            yield return new WaitForSeconds(0.35f);

            DisplaySlotInfo(false);
            DisplayNewGame(true);
        }
    }
}
