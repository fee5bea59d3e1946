/*
 * Turns finished missions into retakes during play. When the mission controller reports a loaded
 * played mission, the loaded mission is compared with the current phase's target id. A match can
 * mark a random done mission as RETAKE with a level, refresh the map and play a random dialog from
 * the phase's list. The selected mission field links that choice to the dialog callbacks: subtitle
 * start highlights the chosen mission, and subtitle end highlights the available missions again.
 */
using System;
using Revolution.Game.Info;

using Revolution.Game.Dialog;
using UnityEngine;
using Random = UnityEngine.Random;


namespace Revolution.Game.Retake {
    public class RetakeController:MonoBehaviour{
        /// <summary>
        /// Compared against loaded mission ids in VerifyRetakeAndCallDialog and ShouldSpawn.
        /// </summary>
        [SerializeField]
        private int m_MissionTargetIdPhase1;
        
        [SerializeField]
        private int m_MissionTargetIdPhase2;

        [SerializeField]
        private MissionSelection.MissionSelectionController m_MissionController = null;

        /// <summary>
        /// Spawn chance is multiplied by how many missions past the target the player has gone,
        /// then kept within 0..1 in ShouldSpawn.
        /// </summary>
        [SerializeField,Range(0.0f,1.0f)]
        private float m_SpawnChance = 0.25f;

        /// <summary>
        /// Start subscribes to every entry, and SortDialog needs at least one entry in the list for
        /// the current phase.
        /// </summary>
        public DialogTriggerCustomEvent[] m_DialogTriggerPhase1;
        public DialogTriggerCustomEvent[] m_DialogTriggerPhase2;
        

        /// <summary>
        /// Set by each retake selection and read by DialogStart; it becomes null when no mission
        /// was returned.
        /// </summary>
        private MissionInfo m_SelectedMission;

        /// <summary>
        /// Subscribes in OnEnable and unsubscribes in OnDisable, so re-enabling the object
        /// subscribes OnMissionLoaded again.
        /// </summary>
        private void OnEnable() {
            
            if(m_MissionController){
                m_MissionController.OnPlayedMissionLoaded+=OnMissionLoaded;
            }
        }

        private void Start() {
            InitDialogs(m_DialogTriggerPhase1);
            InitDialogs(m_DialogTriggerPhase2);
        }

        /// <summary>
        /// Each call adds another subscription per entry, so calling it again for the same array
        /// makes both handlers run twice per event.
        /// </summary>
        public void InitDialogs(DialogTriggerCustomEvent[] dialogTriggerCustomEvents){
            for (int i = 0; i < dialogTriggerCustomEvents .Length; i++)
            {
                var dialogTriggerCustomEvent = dialogTriggerCustomEvents[i];
                dialogTriggerCustomEvent.OnSubtitleFinished += OnSubtitleFinished;
                dialogTriggerCustomEvent.OnSubtitleStart+= DialogStart;
            }
        }



        private void OnDisable()
        {
            if(m_MissionController){
                m_MissionController.OnPlayedMissionLoaded-=OnMissionLoaded;
            }
        }
        
        private void OnMissionLoaded(MissionInfo currentMission){
        

            if(currentMission!=null){
                VerifyRetakeAndCallDialog(currentMission);
            }
        }
        
        /// <summary>
        /// Example with target 5: an accomplished mission 5 always triggers. Mission 6 triggers
        /// while nothing has been retaken. Any mission above 5 triggers always if not accomplished,
        /// and through ShouldSpawn if accomplished. An unaccomplished mission 5, or any lower id,
        /// triggers nothing.
        /// </summary>
        private void VerifyRetakeAndCallDialog(MissionInfo currentMission)
        {


            // Phase id 1 picks the phase 1 target; every other phase id picks the phase 2 target.
            int targetMissionId = m_MissionController.m_PlayerInfo.CurrentPhase.m_PhaseId == 1 ? m_MissionTargetIdPhase1 : m_MissionTargetIdPhase2;
            int retakenMissionsCount = m_MissionController.GetRetakeMissionsCount(); 


            if (currentMission.m_MissionAccomplished && currentMission.m_MissionID == targetMissionId)
            {
                Debug.Log("Sorting Missions = " + currentMission.m_MissionID);
                SortDialogRetakeAndPlayRandonDialog();
            }
            else if (currentMission.m_MissionID == targetMissionId + 1 && retakenMissionsCount == 0)
            {
                Debug.Log("Sorting Missions = " + currentMission.m_MissionID);
                SortDialogRetakeAndPlayRandonDialog();
            }
            else if(currentMission.m_MissionID > targetMissionId)
            {
                if (currentMission.m_MissionAccomplished)
                {
                    if (ShouldSpawn())
                    {
                        Debug.Log("Sorting Missions = " + currentMission.m_MissionID);
                        SortDialogRetakeAndPlayRandonDialog();
                    }
                }
                else
                { 
                    SortDialogRetakeAndPlayRandonDialog(); 
                }
            }
        }
        private bool ShouldSpawn()
        {
            int targetMissionId =m_MissionController.m_PlayerInfo.CurrentPhase.m_PhaseId == 1 ? m_MissionTargetIdPhase1 : m_MissionTargetIdPhase2;
            int doneMissionsCount = m_MissionController.GetDoneMissionsCount();
            int retakenMissionsCount = m_MissionController.GetRetakeMissionsCount();
                   
            // The product is kept within 0..1. With 10 done, 2 retaken, target 5 and chance 0.25:
            // (12 - 6) * 0.25 = 1.5, which gives 1, a sure retake.
            float retakeFactor = Mathf.Clamp01((doneMissionsCount + retakenMissionsCount - (targetMissionId + 1)) * m_SpawnChance);

            // Float Random.Range includes both bounds, so a factor of 1 always passes and a factor
            // of 0 passes only on an exact 0 roll.
            float randValue = Random.Range(0,1.0f);

            if (randValue <= retakeFactor)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only a mission still in DONE state is switched to RETAKE; a non-null mission in another
        /// state keeps its state, but the dialog still plays.
        /// </summary>
        private void SortDialogRetakeAndPlayRandonDialog()
        {
            m_SelectedMission = m_MissionController.GetNewRandomMissionToRetake();
            if (m_SelectedMission != null) { 
                if(m_SelectedMission!=null && m_SelectedMission.m_MissionState==Game.MissionSelection.MissionState.DONE){
                    m_SelectedMission.m_MissionState = Game.MissionSelection.MissionState.RETAKE; 
                    // State and level are both set before RefreshMapAppearance runs.
                    m_SelectedMission.m_RetakeLevel = GetRetakeLevel();

                    m_MissionController.m_UiController.RefreshMapAppearance();

                }
                DialogTriggerCustomEvent dialog = SortDialog();
                if(dialog != null){
                    dialog.PlayDialog(0f);
                }
            }
        }

        /// <summary>
        /// Int Random.Range excludes the upper bound, so the index runs from 0 to Length - 1. A
        /// phase id other than 1 or 2 returns the first phase 1 entry.
        /// </summary>
        private DialogTriggerCustomEvent SortDialog()
        {
            int randomIndex = 0;

            if (m_MissionController.m_PlayerInfo.CurrentPhase.m_PhaseId == 1)
            {
                randomIndex = UnityEngine.Random.Range(0, m_DialogTriggerPhase1.Length);
                return m_DialogTriggerPhase1[randomIndex];
            }
            else if (m_MissionController.m_PlayerInfo.CurrentPhase.m_PhaseId == 2)
            {
                randomIndex = UnityEngine.Random.Range(0, m_DialogTriggerPhase2.Length);
                return m_DialogTriggerPhase2[randomIndex];
            }
            else
            {
                return m_DialogTriggerPhase1[randomIndex];
            }

         }


        private int GetRetakeLevel()
        {
            return m_MissionController.GetRetakeLevel();
        }

        /// <summary>
        /// Highlights whichever mission the latest selection stored.
        /// </summary>
        public void DialogStart()
        {
            if (m_SelectedMission != null)
            {
                m_MissionController.m_UiController.HighlightMission(m_SelectedMission.m_Data);

            }
        }

        /// <summary>
        /// Available missions are highlighted only once the phase has a latest played mission.
        /// </summary>
        private void OnSubtitleFinished()
        {
            if(m_MissionController){
                MissionInfo mission=m_MissionController.m_PlayerInfo.GetLatestMissionPlayedInPhase();
                if(mission != null){
                    m_MissionController.m_UiController.HighlightAvailableMissions();
                }
            }
        }
    }
}
