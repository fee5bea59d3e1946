/*
 * Drives a unit card's deploy button as a small state machine. Each Set method first removes every
 * click listener. It then attaches the handler for its state (recruit, remove, level up, or none
 * when blocked) and shows at most one of the four state overlays. The available state shows no
 * overlay. Init must supply the deploy controller, deploy UI and card before any click. A recruit
 * or remove click that succeeds moves the button on to its next visual or context.
 */
using UnityEngine;
using Revolution.Game.GameMenu;
using UnityEngine.UI;

namespace Revolution.UI.GameDeploy
{
    public class ButtonContext : MonoBehaviour
    {
        public Button m_Button;
        public GameObject m_stateLevelUp;
        public GameObject m_stateBlocked;
        public GameObject m_stateDeployed;
        public GameObject m_stateSelected;

        /// <summary>
        /// These are set by Init and read by the click handlers.
        /// </summary>
        DeployUI m_DeployUI;
        DeployController m_DeployController;
        UnitCard m_UnitCard;

        public void Init(DeployController deplyController,
                                DeployUI deployUI, UnitCard unitCard)
        {
            m_DeployController = deplyController;
            m_DeployUI = deployUI;
            m_UnitCard = unitCard;
        }

        // Seta botao para recrutar
        public void SetRecruitContext()
        {
            // Clearing first leaves exactly one handler on the button after each switch.
            m_Button.onClick.RemoveAllListeners();
            m_Button.onClick.AddListener(OnRecruitButtonClick);
            ShowAvailableState();
        }

        // Seta botao como bloqueado
        public void SetBlockedContext()
        {
            m_Button.onClick.RemoveAllListeners();
            // No listener is added, so clicks do nothing while the button is blocked.
            ShowBlocked();
        }

        // Seta visual como selecionado
        public void SetSelectedContext()
        {
            m_Button.onClick.RemoveAllListeners();
            // The selected and deployed contexts both bind the remove handler and differ only in
            // the overlay shown.
            m_Button.onClick.AddListener(OnRemoveButtonClick);
            ShowSelected();
        }

        // Seta visual como level up pronto
        public void SetLevelUpState()
        {
            m_Button.onClick.RemoveAllListeners();
            m_Button.onClick.AddListener(OnLevelUpButtonClicked);
            ShowLevelUp();
        }

        public void OnLevelUpButtonClicked()
        {
            m_UnitCard.ShowBack();
        }

        // Seta visual e a funcao do botao de remover
        public void SetRemoveContext()
        {
            m_Button.onClick.RemoveAllListeners();
            m_Button.onClick.AddListener(OnRemoveButtonClick);
            ShowDeployed();
        }

        public void OnRecruitButtonClick()
        {
            // The visuals change only when the controller accepts the unit. If the add is refused,
            // the button stays as it was.
            if (m_DeployController.AddUnit(m_UnitCard.UnitInfo))
            {
                m_UnitCard.SetAsView();
                ShowSelected();
            }
        }

        public void OnRemoveButtonClick()
        {
            // If the removal is refused, the button keeps its current context.
            if (m_DeployUI.BtRemove(m_UnitCard.UnitInfo))
            {
                SetRecruitContext();
            }
        }

        private void ShowAvailableState()
        {
            m_stateLevelUp.SetActive(false);
            m_stateDeployed.SetActive(false);
            m_stateSelected.SetActive(false);
            m_stateBlocked.SetActive(false);
        }

        /// <summary>
        /// Turns the level-up state on and the other states off.
        /// </summary>
        private void ShowLevelUp()
        {
            m_stateLevelUp.SetActive(true);
            m_stateDeployed.SetActive(false);
            m_stateSelected.SetActive(false);
            m_stateBlocked.SetActive(false);
        }

        private void ShowDeployed()
        {
            m_stateLevelUp.SetActive(false);
            m_stateDeployed.SetActive(true);
            m_stateSelected.SetActive(false);
            m_stateBlocked.SetActive(false);
        }

        private void ShowSelected()
        {
            m_stateLevelUp.SetActive(false);
            m_stateDeployed.SetActive(false);
            m_stateSelected.SetActive(true);
            m_stateBlocked.SetActive(false);
        }

        private void ShowBlocked()
        {
            m_stateLevelUp.SetActive(false);
            m_stateDeployed.SetActive(false);
            m_stateSelected.SetActive(false);
            m_stateBlocked.SetActive(true);
        }

        /// <summary>
        /// Only the deployed and selected overlays are turned off. The level-up and blocked
        /// overlays and the click listener are left unchanged.
        /// </summary>
        public void ClearSelected()
        {
            m_stateDeployed.SetActive(false);
            m_stateSelected.SetActive(false);
        }
    }
}
