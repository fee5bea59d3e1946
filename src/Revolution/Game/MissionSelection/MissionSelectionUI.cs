/*
 * Runs the mission selection map for one phase at a time. It shows the phase's pins, paths, level
 * names and background, sets pin states from the phase's mission info, and scrolls the map toward
 * the available missions or a chosen one. Init must run first: it wires the setup panel and the
 * exit button, and subscribes to dialog start and finish, which toggle m_Enable so that selecting
 * and exiting are ignored while a dialog runs. UpdatePhaseBehaviour reads m_CurrentPhaseInfo, so
 * Init or SetPhase must set that first. Both camera moves share one coroutine handle, so a new
 * move stops the one in progress.
 */
using System.Collections;
using TortaRia.Core;
using TortaRia.Core.Messaging;
using TortaRia.Core.Messaging.EventSystem;
using Revolution.Game.Back;
using Revolution.Game.Data;
using Revolution.Game.Dialog;
using Revolution.Game.Info;
using Revolution.Game.Messaging;
using UnityEngine;
using UnityEngine.UI;

namespace Revolution.Game.MissionSelection
{
    public class MissionSelectionUI : MonoBehaviour
    {
        #region Public Fields
        public MissionSetupUI m_MissionSetup;
        public Button m_ButtonExit;
        [Header("Rec scroll references")]
        public Transform m_MapPosition;
        public RectTransform m_ContentScroll;
        public Transform m_ScrollReference;
        [SerializeField]
        private ScrollRect m_ScrollRect;
        /// <summary>
        /// MoveCameraToAct indexes this array by act id with no bounds check; the values are
        /// ScrollRect normalized positions.
        /// </summary>
        public Vector2[] m_ActCameraNormalizedPositions;
        /// <summary>
        /// Multiplies the normalized scroll distance to give the move time in seconds; for example,
        /// a distance of 0.5 at 1f takes 0.5 s.
        /// </summary>
        public float m_CameraTransitionTimeSpeed = 1f;
        #endregion

        #region Private Fields
        /// <summary>
        /// Both MoveCameraToAct and MoveCameraToMissionPosition stop this before they start a new
        /// move, so only one runs at a time.
        /// </summary>
        private Coroutine _ChangeCameraPositionRoutine;
        /// <summary>
        /// -1 means no mission is selected. ConfirmSelection indexes the mission array with this
        /// value, so a mission must be selected first.
        /// </summary>
        private int m_CurrentMissionSelected = -1;
        private PhaseInfo m_CurrentPhaseInfo;
        private PhaseBehaviour m_CurrentPhaseBehaviour;
        /// <summary>
        /// Set to false while a dialog plays, which blocks SelectMission and ExitToMenu.
        /// </summary>
        private bool m_Enable = true;
        #endregion
        
        #region Animation and FX
        public AnimationCurve m_CameraAnimation = new AnimationCurve();
        public UISFXTrigger m_sfxTrigger;
        
        private int m_DisplayAnimationHash = Animator.StringToHash("display");
        #endregion
        #region Sprite things
        public Image m_backgroundMap_right;
        public Image m_backgroundMap_left;
        #endregion

        /// <summary>
        /// One event object is reused; ConfirmSelection overwrites its m_Data on each call.
        /// </summary>
        private SimpleEvent m_ConfirmEvent = new SimpleEvent();

        internal void Init(PhaseInfo phaseInfo)
        {
            m_MissionSetup.Init(this);
            m_CurrentPhaseInfo = phaseInfo;

            m_ButtonExit.onClick.AddListener(ExitToMenu);
            GameManager.Instance.DialogManager.OnDialogStart += OnDialogStart;
            GameManager.Instance.DialogManager.OnDialogFinished += OnDialogFinished;
        }

        public void RefreshMapAppearance()
        {
            // Pairs holders and missions by index, so the phase info must have at least as many
            // missions as the behaviour has holders. Only AVAILABLE and RETAKE missions are
            // updated; other pins keep the state given in UpdatePhaseBehaviour.
            MissionSelectionHolder[] holders = m_CurrentPhaseBehaviour.m_Holders;
            MissionInfo[] missionInfos = m_CurrentPhaseInfo.m_MissionsInfo;
            
            for (int i = 0; i < holders.Length; i++)
            {
                MissionInfo info = missionInfos[i];
                
                if (info.m_MissionState == MissionState.AVAILABLE || info.m_MissionState == MissionState.RETAKE)
                {
                    holders[i].SetState(info.m_MissionState, info.m_Data.m_OwnerTeam, info.m_RetakeLevel);
                }
            }
        }

        /// <summary>
        /// Scrolls to the mean anchored position of the available pins. The ±100 seed on x is
        /// divided along with the sum, so it shifts the result by 100/total: with the first mission
        /// available and pins at x 200 and 400, x = (-100+200+400)/2 = 250.
        /// </summary>
        private void CenterMap()
        {
            Vector2 average = new Vector2();

            int total = 0;

            MissionInfo[] missions = m_CurrentPhaseInfo.m_MissionsInfo;
            MissionSelectionHolder[] holders = m_CurrentPhaseBehaviour.m_Holders;

            // The first mission takes precedence; the last one is checked only when the first is
            // not available.
            if (missions[0].m_MissionState == MissionState.AVAILABLE)
            {
                average.x = -100.0f;
            }
            else if (missions[missions.Length - 1].m_MissionState == MissionState.AVAILABLE)
            {
                average.x = 100.0f;
            }
            
            for (int i = 0; i < missions.Length; i++)
            {
                if (missions[i].m_MissionState == MissionState.AVAILABLE)
                {
                    RectTransform rect = holders[i].transform as RectTransform;
                    if (rect)
                    {
                        ++total;
                        average += rect.anchoredPosition;
                    }
                }
            }

            // With no available pin, or none with a RectTransform, the camera does not move.
            if (total > 0)
            {
                average /= total;
                MoveCameraToMissionPosition(average);
            }
        }

        public void SetPhase(PhaseInfo newPhase)
        {
            m_CurrentPhaseInfo = newPhase;
        }

        public void HighlightMission(MissionData data)
        {
            // Indexes holders by m_MissionID, so mission ids must match holder order in the
            // current phase behaviour.
            MissionSelectionHolder holder = m_CurrentPhaseBehaviour.m_Holders[data.m_MissionID];
            RectTransform rect = holder.transform as RectTransform;
            if (rect != null)
            {
                MoveCameraToMissionPosition(rect.anchoredPosition);
            }
        }

        public void HighlightAvailableMissions()
        {
            CenterMap();
        }
        #region Phase Behaviour

        /// <summary>
        /// Each pin is activated and initialised from the phase info at the same index. Names and
        /// paths are then shown, the background set, states refreshed and the map centred, in that
        /// order.
        /// </summary>
        public void UpdatePhaseBehaviour(PhaseBehaviour phase)
        {
            m_CurrentPhaseBehaviour = phase;

            MissionSelectionHolder[] holders = phase.m_Holders;
            MissionInfo[] missionInfos = m_CurrentPhaseInfo.m_MissionsInfo;

            for (int i = 0; i < holders.Length; i++)
            {
                holders[i].gameObject.SetActive(true);
                // Each pin's lines start hidden; its state turns them on for done or retaken
                // missions.
                holders[i].SetLines(false);
                
                MissionInfo info = missionInfos[i];
                holders[i].Init(i, info.m_MissionState, info.m_Data.m_OwnerTeam, info.m_RetakeLevel);
            }

            EnableLevelNames(phase, true);
            EnablePath(phase, true);
            SetPhaseBackground(phase);
            RefreshMapAppearance();
            CenterMap();
        }

        private void SetPhaseBackground(PhaseBehaviour phase)
        {
            m_backgroundMap_right.sprite = phase.m_mapBackground_right;
            m_backgroundMap_left.sprite = phase.m_mapBackground_left;
        }

        private void EnableLevelNames(PhaseBehaviour phase, bool enable)
        {
            GameObject[] levelNames = phase.m_LevelNames;

            for (int i = 0; i < levelNames.Length; i++)
            {
                levelNames[i].SetActive(enable);
            }
        }

        private void EnablePath(PhaseBehaviour phase, bool enable)
        {
            GameObject[] paths = phase.m_UIPaths;

            for (int i = 0; i < paths.Length; i++)
            {
                paths[i].SetActive(enable);
            }
        }

        /// <summary>
        /// Hides the phase's pins, paths and names but leaves m_CurrentPhaseBehaviour pointing at
        /// it.
        /// </summary>
        public void RemovePhaseBehaviour(PhaseBehaviour phase)
        {
            EnablePinHolders(phase, false);
            EnablePath(phase, false);
            EnableLevelNames(phase, false);
        }

        private static void EnablePinHolders(PhaseBehaviour phase, bool enable)
        {
            MissionSelectionHolder[] holders = phase.m_Holders;
            for (int i = 0; i < holders.Length; ++i)
            {
                holders[i].gameObject.SetActive(enable);
            }
        }

        #endregion Phase Behaviour

        private void OnDestroy()
        {
            // Unity's object bool check skips the unsubscribe when the manager or its dialog
            // manager is already destroyed or missing.
            if (GameManager.Instance && GameManager.Instance.DialogManager)
            {
                GameManager.Instance.DialogManager.OnDialogStart -= OnDialogStart;
                GameManager.Instance.DialogManager.OnDialogFinished -= OnDialogFinished;
            }
        }

        private void OnDialogFinished(DialogDescriptor descriptor)
        {
            m_Enable = true;
        }

        private void OnDialogStart()
        {
            m_Enable = false;
        }

        public void MoveCameraToAct(int id)
        {
            if (_ChangeCameraPositionRoutine != null)
                StopCoroutine(_ChangeCameraPositionRoutine);

            // Scrolls to a preset normalized position instead of computing one from a pin.
            _ChangeCameraPositionRoutine = StartCoroutine(ChangeCameraPosition(m_ActCameraNormalizedPositions[id]));
        }

        public void MoveCameraToMissionPosition(Vector2 missionPosition)
        {
            if (_ChangeCameraPositionRoutine != null)
                StopCoroutine(_ChangeCameraPositionRoutine);

            // Takes the pin's offset from the scroll reference and divides it by the content size.
            // Example: pin x 300, reference x 100, content width 1000 gives a normalized x of 0.2.
            Vector2 dif = missionPosition - new Vector2(m_ScrollReference.localPosition.x, m_ScrollReference.localPosition.y);
            dif = new Vector2(dif.x / m_ContentScroll.rect.width, dif.y / m_ContentScroll.rect.height);
            _ChangeCameraPositionRoutine = StartCoroutine(ChangeCameraPosition(dif));
        }

        IEnumerator ChangeCameraPosition(Vector2 newPosition)
        {
            Vector3 initialPos = m_ScrollRect.normalizedPosition;
            Vector3 finalPos = newPosition;
            // At zero distance the loop is skipped and the position is set directly.
            float totalTime = Vector2.Distance(initialPos, finalPos) * m_CameraTransitionTimeSpeed;

            if (totalTime > 0.0f)
            {
                float time = 0;
                while (time <= totalTime)
                {
                    time += Time.deltaTime;
                    // Each frame lerps from the current position, not initialPos, using the curve
                    // value at the elapsed fraction as t.
                    m_ScrollRect.normalizedPosition = Vector2.Lerp(m_ScrollRect.normalizedPosition, newPosition, m_CameraAnimation.Evaluate(time / totalTime));
                    yield return null;
                }
            }

            // Snaps exactly to the target when the loop ends, whatever the curve's last value was.
            m_ScrollRect.normalizedPosition = finalPos;
        }

        /// <summary>
        /// Ignored while a dialog runs. Otherwise it stores the id, fills the setup panel,
        /// activates it, starts its display animation, plays the paper sound and reports the detail
        /// screen.
        /// </summary>
        internal void SelectMission(int id)
        {
            if (m_Enable == false)
                return;

            m_CurrentMissionSelected = id;

            MissionInfo[] mInfo = m_CurrentPhaseInfo.m_MissionsInfo;

            m_MissionSetup.UpdateMissionInfo(mInfo[m_CurrentMissionSelected].m_Data);
            m_MissionSetup.gameObject.SetActive(true);
            m_MissionSetup.m_Animator.SetBool(m_DisplayAnimationHash, true);
            m_sfxTrigger.TriggerOpenPaperPanel();


            GameManager.Instance.Analytics.ReportScreen("level_selection_detail");
        }

        /// <summary>
        /// Only clears the animator flag; the setup panel GameObject stays active.
        /// </summary>
        public void CancelSelection()
        {
            m_CurrentMissionSelected = -1;
            m_MissionSetup.m_Animator.SetBool(m_DisplayAnimationHash, false);

            GameManager.Instance.Analytics.ReportScreen("level_selection");

        }

        /// <summary>
        /// Does not check m_Enable. It sends the selected MissionInfo under the "MissionSelection"
        /// channel.
        /// </summary>
        public void ConfirmSelection()
        {
            MissionInfo[] mInfo = m_CurrentPhaseInfo.m_MissionsInfo;

            m_ConfirmEvent.m_Data = mInfo[m_CurrentMissionSelected];
            MessagingManager.Instance.DispatchEvent("MissionSelection", MissionSelectionEvent.CONFIRM_SELECTION, m_ConfirmEvent);
        }

        /// <summary>
        /// Sends the exit event with no data, and only when no dialog is running.
        /// </summary>
        public void ExitToMenu()
        {
            if (m_Enable == false)
                return;

            MessagingManager.Instance.DispatchEvent("MissionSelection", MissionSelectionEvent.EXIT_TO_MENU, null);
        }
    }

}
