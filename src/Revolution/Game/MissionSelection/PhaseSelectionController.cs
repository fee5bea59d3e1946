/*
 * Switches the mission map between phases. At Start it hides every phase's pins, paths and names,
 * routes each pin's click to the mission selection controller, and shows either the chapter swap
 * button or the purchase button, rechecking this whenever the shop closes. SelectPhase finds a
 * phase by its m_PhaseId, removes the current phase and hands the new one to the controller.
 * ToggleChapters does the same behind a fade to black.
 */
using System.Collections;
using Revolution.Game.Data;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using I2.Loc;

namespace Revolution.Game.MissionSelection
{
    public class PhaseSelectionController : MonoBehaviour
    {
        #region Fade in/out
        public Image m_FadeScreen;
        #endregion
        public PhaseBehaviour[] m_Phase;
        PhaseBehaviour m_CurrentPhase;
        public MissionSelectionController m_MissionSelectionController;
        
        [Header("Buttons")]
        public Button m_ChapterSwap;
        public Button m_ChapterPurchase;
        public TextMeshProUGUI m_ChapterName;

        void Start()
        {
            Init();
            GameManager.Instance.ShopController.OnCloseShop += UpdateButtons;
        }

        private void OnDestroy()
        {
            // Unsubscribes only when the shop controller still exists.
            if (GameManager.Instance.ShopController)
            {
                GameManager.Instance.ShopController.OnCloseShop -= UpdateButtons;
            }
        }

        private void Init()
        {
            for (int p = 0; p < m_Phase.Length; p++)
            {
                PhaseBehaviour phase = m_Phase[p];
                foreach (MissionSelectionHolder holder in phase.m_Holders)
                {
                    holder.gameObject.SetActive(false);
                    holder.OnHolderClicked += m_MissionSelectionController.SelectMission;
                }
                foreach (GameObject path in phase.m_UIPaths)
                {
                    path.SetActive(false);
                }
                foreach (GameObject names in phase.m_LevelNames)
                {
                    names.SetActive(false);
                }
            }
            UpdateButtons();
        }

        /// <summary>
        /// Exactly one of the two buttons is visible, depending on whether chapter two is owned.
        /// </summary>
        void UpdateButtons()
        {
            m_ChapterSwap.gameObject.SetActive(GameManager.Instance.ShopController.HasChapterTwo);
            m_ChapterPurchase.gameObject.SetActive(!GameManager.Instance.ShopController.HasChapterTwo);
        }

        public void OpenShop()
        {
            GameManager.Instance.ShopController.OpenShop();
        }

        /// <summary>
        /// An id that matches no phase changes nothing, including the current phase and the label.
        /// </summary>
        public void SelectPhase(int phaseId)
        {
            PhaseBehaviour nextPhase = null;
            for(int p = 0; p < m_Phase.Length; p++)
            {
                if (m_Phase[p].m_PhaseId == phaseId)
                {
                    nextPhase = m_Phase[p];
                    break;
                }
            }

            if (nextPhase != null)
            {
                if (m_CurrentPhase != null)
                {
                    RemovePhase(m_CurrentPhase);
                }
                m_CurrentPhase = nextPhase;
                // After the phase is added, the label is set: phase id 1 shows the act label with
                // 2, and any other id shows it with 1.
                AddPhase(nextPhase);
                
                // update UI
                if (nextPhase.m_PhaseId == 1)
                    m_ChapterName.text = LocalizationManager.GetTermTranslation("StartMenu/saveslot_act_label").Replace("{0}", 2.ToString());
                else
                    m_ChapterName.text = LocalizationManager.GetTermTranslation("StartMenu/saveslot_act_label").Replace("{0}", 1.ToString());
            }
        }

        /// <summary>
        /// Needs m_CurrentPhase to be set. Id 1 switches to 2, and any other id switches to 1.
        /// </summary>
        public void ToggleChapters()
        {
            // Swap current phase
            if (m_CurrentPhase.m_PhaseId == 1)
            {
                SetPhaseFade(2);
            }
            else
            {
                SetPhaseFade(1);
            }

        }

        public void SetPhaseFade(int phaseId)
        {
            StartCoroutine(SetPhaseRoutine(phaseId));
        }

        /// <summary>
        /// Fades to black over 0.2 s, swaps the phase, holds for 0.05 s, fades out over 0.35 s,
        /// then disables the overlay: about 0.6 s in total.
        /// </summary>
        IEnumerator SetPhaseRoutine(int phaseId)
        {
            m_FadeScreen.enabled = true;
            m_FadeScreen.DOBlendableColor(new Color(0, 0, 0, 1), 0.2f).SetEase(Ease.InCubic);

            yield return new WaitForSeconds(0.2f);

            SelectPhase(phaseId);

            yield return new WaitForSeconds(0.05f);

            m_FadeScreen.DOBlendableColor(new Color(0, 0, 0, 0), 0.35f).SetEase(Ease.OutCubic);

            yield return new WaitForSeconds(0.35f);

            m_FadeScreen.enabled = false;
        }

        public void RemovePhase(PhaseBehaviour phase)
        {
            m_MissionSelectionController.RemovePhaseBehaviour(phase);
        }

        public void AddPhase(PhaseBehaviour phase)
        {
            m_MissionSelectionController.SetPhase(phase.m_PhaseId);
            m_MissionSelectionController.UpdatePhaseBehaviour(phase);
           
        }
    }
}
