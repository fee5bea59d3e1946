/*
 * Runs the mission-selection screen. Init binds the saved PlayerInfo slot and adds mission data if
 * needed, then sets up the UI and phase selector. It hooks dialog start and finish to m_Enable,
 * and either plays a map cinematic for the first available mission or raises the mission events
 * directly. Confirm and exit messages come in on the "MissionSelection" channel and are ignored
 * while a dialog runs. Confirming queues the chosen mission on the "Data" channel and switches
 * state; TriggerEvents later reads that channel back to decide whether to announce the latest
 * played mission.
 */
using TortaRia.Core;
using TortaRia.Core.Messaging;
using TortaRia.Core.Messaging.EventSystem;
using Revolution.Game.Data;
using Revolution.Game.Dialog;
using Revolution.Game.Info;
using Revolution.Game.Map;
using Revolution.Game.Messaging;
using Revolution.Game.Messaging.Event;
using Revolution.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using Revolution.Game.Retake;

namespace Revolution.Game.MissionSelection
{
    public class MissionSelectionController : GameMenu.GameStateController
    {
        public MissionSelectionUI m_UiController;

        [SerializeField]
        private PhaseSelectionController m_PhaseSelectionController;

        public MissionData[] m_missionDatas;
        public PlayerInfo m_PlayerInfo;
        /// <summary>
        /// Scratch list for GetNewRandomMissionToRetake, sized to the current phase's mission count
        /// and emptied again after a pick.
        /// </summary>
        private List<int> m_DoneMissionsIds;

        /// <summary>
        /// False while a dialog is running; OnConfirmSelection and OnExitToMenu return early then.
        /// </summary>
        public bool m_Enable = true;

        public event Action<MissionInfo> OnLatestMissionGainedLoaded;
        public event Action<MissionInfo> OnPlayedMissionLoaded;

        internal override void Init()
        {
            // Must come first, because every later step in Init reads m_PlayerInfo.
            m_PlayerInfo = m_GameEntity.m_SaveManager.BindSlotData<PlayerInfo>("PlayerInfo");

            InitializePlayerInfo();
            // Runs after InitializePlayerInfo, so a freshly initialized save is the one that
            // receives mission data.
            AddDataInPlayerInfo();

            PhaseInfo currentPhaseInfo = m_PlayerInfo.CurrentPhase;
            // The capacity matches the most ids the retake picker can add, one per mission in the
            // phase.
            m_DoneMissionsIds = new List<int>(currentPhaseInfo.m_MissionsInfo.Length);

            m_UiController.Init(currentPhaseInfo);
            m_PhaseSelectionController.SelectPhase(m_PlayerInfo.CurrentPhaseId);
            
            // These subscriptions on the shared DialogManager are removed again in OnDestroy.
            GameManager.Instance.DialogManager.OnDialogStart += DisableCombataActions;
            GameManager.Instance.DialogManager.OnDialogFinished += EnableCombatActions;

            // Either a cinematic starts here, with TriggerEvents as its callback, or TriggerEvents
            // runs at once; only then is the loading screen hidden.
            TriggerCinematics(currentPhaseInfo.m_MissionsInfo, m_missionDatas);

            GameManager.Instance.HideLoading();
        }

        private void InitializePlayerInfo()
        {
            if (m_PlayerInfo.m_NeedToInitialize)
            {
                m_PlayerInfo.Init();
            }
        }

        private void AddDataInPlayerInfo()
        {
            // Only the current phase's first mission is checked. If it has no data, every entry of
            // m_missionDatas is passed to addData, not just this phase's entries.
            if(m_PlayerInfo.CurrentPhase.m_MissionsInfo[0].m_Data == null)
            {
                for (int i = 0; i < m_missionDatas.Length; i++)
                {
                    MissionData data = m_missionDatas[i];
                    m_PlayerInfo.addData(data);
                }
            }
        }

        public void SelectMission(int mission)
        {
            m_UiController.SelectMission(mission);
        }

        public void RemovePhaseBehaviour(PhaseBehaviour phase)
        {
            m_UiController.RemovePhaseBehaviour(phase);
        }

        public int GetDoneMissionsCount()
        {
            return m_PlayerInfo.GetDoneMissionsCount();
        }

        public int GetRetakeMissionsCount()
        {
            return m_PlayerInfo.GetRetakeMissionsCount();
        }

        public void SetPhase(int newPhase)
        {
            m_PlayerInfo.CurrentPhaseId = newPhase;
            m_UiController.SetPhase(m_PlayerInfo.CurrentPhase);
        }

        public void UpdatePhaseBehaviour(PhaseBehaviour phase)
        {
            m_UiController.UpdatePhaseBehaviour(phase);
            m_UiController.RefreshMapAppearance();
        }

        /// <summary>
        /// Collects the DONE missions of the current phase, except the latest played one, then
        /// returns one at random. If no mission was played yet, latestMission is null, nothing
        /// qualifies and the result is null. Each id is used as an index into allMissions, so ids
        /// must equal array positions. Example: missions 0 to 3, with 0 and 2 DONE and 2 the
        /// latest, give the list [0], so mission 0 is returned.
        /// </summary>
        public MissionInfo GetNewRandomMissionToRetake()
        {
            MissionInfo[] allMissions = m_PlayerInfo.CurrentPhase.m_MissionsInfo;
            MissionInfo selectedMission = null;
            MissionInfo latestMission = m_PlayerInfo.GetLatestMissionPlayedInPhase();

            for (int i = 0; i < allMissions.Length; i++)
            {
                MissionInfo mission = allMissions[i];
                bool differsFromLatest = (latestMission != null && latestMission.m_MissionID != mission.m_MissionID);
                if (differsFromLatest && mission.m_MissionState == MissionState.DONE)
                {
                    m_DoneMissionsIds.Add(mission.m_MissionID);
                }
            }

            if(m_DoneMissionsIds.Count == 0)
            {
                return null;
            }

            // The integer overload of Range excludes the upper bound, so the index runs from 0 to
            // Count-1.
            int selectedMissionIndex = UnityEngine.Random.Range(0, m_DoneMissionsIds.Count);
            
            selectedMission = allMissions[m_DoneMissionsIds[selectedMissionIndex]];
            m_DoneMissionsIds.Clear();

            return selectedMission;
        }

        /// <summary>
        /// The level comes from the current phase's m_CurrentCP, mapped by the shared
        /// RetakeSpawnRules instance.
        /// </summary>
        public int GetRetakeLevel()
        {
            return RetakeSpawnRules.GetInstance().GetRetakeLevel(m_PlayerInfo.CurrentPhase.m_CurrentCP);
        }

        /// <summary>
        /// OnLatestMissionGainedLoaded fires when the latest played mission was accomplished or is
        /// DONE. OnPlayedMissionLoaded fires when nothing usable is queued on "Data", or when the
        /// queued mission is DONE. In both cases it receives the latest played mission, not the
        /// dequeued one. Nothing fires when no mission has been played in the phase.
        /// </summary>
        void TriggerEvents()
        {
            MissionInfo latestMissionPlayedInPhase = m_PlayerInfo.GetLatestMissionPlayedInPhase();

            if (latestMissionPlayedInPhase != null)
            {
                if (latestMissionPlayedInPhase.m_MissionAccomplished || latestMissionPlayedInPhase.m_MissionState == MissionState.DONE)
                {
                    OnLatestMissionGainedLoaded?.Invoke(latestMissionPlayedInPhase);
                }

                MissionInfoEvent missionEvent = null;
                // A dequeue that throws is handled like an empty channel, which lets
                // OnPlayedMissionLoaded fire.
                try
                {
                    missionEvent = Singleton<MessagingManager>.Instance.DequeueMessage("Data") as MissionInfoEvent;
                }
                catch (Exception)
                {
                    missionEvent = null;
                }

                if (missionEvent != null)
                {
                    MissionInfo mission = missionEvent.m_Data as MissionInfo;
                    if (mission != null && mission.m_MissionState == MissionState.DONE)
                    {
                        OnPlayedMissionLoaded?.Invoke(latestMissionPlayedInPhase);
                    }
                }
                else
                {
                    OnPlayedMissionLoaded?.Invoke(latestMissionPlayedInPhase);
                }
            }
        }

        void OnDestroy()
        {
            // Unity's bool conversion is false for destroyed objects, so unsubscribing is skipped
            // if the manager or its DialogManager is already gone.
            if (GameManager.Instance && GameManager.Instance.DialogManager)
            {
                GameManager.Instance.DialogManager.OnDialogStart -= DisableCombataActions;
                GameManager.Instance.DialogManager.OnDialogFinished -= EnableCombatActions;
            }
        }

        /// <summary>
        /// Only the first AVAILABLE mission can start the MAP_SELECTION cinematic, and the method
        /// returns right after triggering it. Without a cinematic controller, or without any
        /// AVAILABLE mission, TriggerEvents runs directly.
        /// </summary>
        private void TriggerCinematics(MissionInfo[] missionsInfo, MissionData[] datas)
        {
            int extraIndex = 0;

            if (m_PlayerInfo.CurrentPhase.m_PhaseId == 2)
            {
                // Phase 2 mission data follows the phase 1 missions in m_missionDatas, so
                // datas[i + MAX_MISSIONS_PHASE] lines up with mission i.
                extraIndex = GameRules.MAX_MISSIONS_PHASE;
            }

            if (GameManager.Instance.Cinematic != null)
            {
                for (int i = 0; i < missionsInfo.Length; i++)
                {
                    if (missionsInfo[i].m_MissionState == MissionState.AVAILABLE)
                    {
                        GameManager.Instance.Cinematic.TriggerEvent(Cinematics.CinematicController.EventType.MAP_SELECTION, datas[i + extraIndex], TriggerEvents);
                        return;
                    }
                }
            }

            TriggerEvents();
        }

        private void EnableCombatActions(DialogDescriptor descriptor)
        {
            m_Enable = true;
        }

        private void DisableCombataActions()
        {
            m_Enable = false;
        }

        /// <summary>
        /// Both handlers listen on the "MissionSelection" channel; UnregisterMessages must remove
        /// the same pairs.
        /// </summary>
        internal override void RegisterMessages()
        {
            Singleton<MessagingManager>.Instance.RegisterEvent("MissionSelection", MissionSelectionEvent.CONFIRM_SELECTION, OnConfirmSelection);
            Singleton<MessagingManager>.Instance.RegisterEvent("MissionSelection", MissionSelectionEvent.EXIT_TO_MENU, OnExitToMenu);
        }

        internal override void UnregisterMessages()
        {
            Singleton<MessagingManager>.Instance.UnregisterEvent("MissionSelection", MissionSelectionEvent.CONFIRM_SELECTION, OnConfirmSelection);
            Singleton<MessagingManager>.Instance.UnregisterEvent("MissionSelection", MissionSelectionEvent.EXIT_TO_MENU, OnExitToMenu);
        }


        /// <summary>
        /// m_Data must hold a MissionInfo, or the cast throws. The "Data" channel is cleared before
        /// queuing, so the next state finds only this mission there. RETAKE missions and any
        /// mission with an id above 0 go to Deploy. Only a non-retake mission with id 0 or below
        /// goes straight to Combat, with the mission passed in.
        /// </summary>
        public void OnConfirmSelection(SimpleEvent confirmSelectionEvent)
        {
            if (!m_Enable)
            {
                return;
            }
            MissionInfo missionInfo = (MissionInfo)confirmSelectionEvent.m_Data;
            
            MissionInfoEvent missionInfoEvent = new MissionInfoEvent(missionInfo);

            Singleton<MessagingManager>.Instance.ClearChannel("Data");
            Singleton<MessagingManager>.Instance.QueueMessage("Data", missionInfoEvent);
            
            if (missionInfo.m_MissionState == MissionState.RETAKE || missionInfo.m_MissionID > 0)
            {
                m_GameEntity.ChangeState(new GameMenu.Deploy());
            }
            else
            {
                m_GameEntity.ChangeState(new GameMenu.Combat(missionInfo));
            }
        }

        public void OnExitToMenu(SimpleEvent confirmSelectionEvent)
        {
            if (!m_Enable)
            {
                return;
            }

            // The save slot is closed before the state changes back to the main menu.
            GameManager.Instance.SaveManager.CloseSlot();
            m_GameEntity.ChangeState(new GameMenu.Menu());
        }
    }
}
