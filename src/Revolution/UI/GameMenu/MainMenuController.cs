/*
 * Reports an analytics screen name as each title menu section is entered, and opens the chapter
 * shop. The Enter methods only report; they do not show any panels.
 */
using Revolution.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Revolution.UI.GameMenu
{
    /// <summary>
    /// Menu con las opciones de la pantalla de titulo
    /// </summary>
    public class MainMenuController : MonoBehaviour
    {
        public SplitText m_EULAText;
        /// <summary>
        /// Reports the main menu screen on start and builds the EULA text only when it is assigned.
        /// </summary>
        private void Start()
        {
            EnterMainMenu();
            if (m_EULAText != null)
            {
                m_EULAText.CreateText();
            }
        }

        public void OpenPurchaseScreen()
        {
            GameManager.Instance.Analytics.ReportScreen("purchase_chapter");
            GameManager.Instance.ShopController.OpenShop();
        }

        public void EnterMainMenu()
        {
            GameManager.Instance.Analytics.ReportScreen("main_menu");
        }

        public void EnterOptions()
        {
            GameManager.Instance.Analytics.ReportScreen("main_menu_options");
        }

        public void EnterEULA()
        {
            GameManager.Instance.Analytics.ReportScreen("main_menu_eula");
        }

        public void EnterCredits()
        {
            GameManager.Instance.Analytics.ReportScreen("main_menu_credits");
        }

        public void EnterSlots()
        {
            GameManager.Instance.Analytics.ReportScreen("main_menu_slots");
        }
    }
}
