/*
 * Runs a level that continues into m_NextLevel. Init enables the Oso with a single action, and
 * OnCombatResultInteraction records the outcome and shows victory or defeat. OnMissionOver uses
 * that outcome to load the next level's combat directly, instead of the base mission-over flow.
 */
using TortaRia.Core.Messaging;
using TortaRia.Core.Messaging.EventSystem;
using Revolution.Game.Data;
using Revolution.Game.Info;
using Revolution.Game.Messaging;
using Revolution.Game.Messaging.Event;
using Revolution.Game.Unit;
using UnityEngine;

namespace Revolution.Game.GameMenu
{
    public class CombatControllerSplitLevel : CombatController
    {
        public MissionData m_NextLevel;
        protected OsoController m_Oso;
        /// <summary>
        /// Set only in OnCombatResultInteraction; while it stays false, OnMissionOver falls back to
        /// the base behaviour.
        /// </summary>
        private bool m_Won;

        internal override void Init()
        {
            base.Init();
            // FindObjectOfType finds only an active OsoController; with none, m_Oso is null and
            // Enable throws.
            m_Oso = FindObjectOfType<OsoController>();
            m_Oso.Enable();
            m_Oso.SetSingleAction();
        }

        protected override void OnCombatResultInteraction(SimpleEvent simpleEvent)
        {
            if (m_CameraController)
            {
                m_CameraController.StopCameraMotion();

                m_CameraController.LockNavigation();
            }

            m_MissionInfo.m_AlliesDefeated = m_PlayerController.DeadUnits;
            m_MissionInfo.m_EnemiesDefeated = m_AIController.DeadUnits;

            m_MissionInfo.m_AutosStolen = 0;
            ClearAutoInfos();
            // Success means any player unit is alive, and it is stored both in the mission info
            // and in m_Won.
            m_MissionInfo.m_MissionAccomplished = m_Won = m_PlayerController.HasUnitsAlive();

            if (m_MissionInfo.m_MissionAccomplished)
            {
                m_CombatHUD.ShowVictory(m_MissionInfo, PlayerInfo, false);
            }
            else
            {
                m_CombatHUD.ShowDefeat(m_MissionInfo);
                m_Won = false;
            }
        }

        private void ClearAutoInfos()
        {
            foreach (var unitInfo in PlayerInfo.GetCurrentDeploy())
            {
                if (unitInfo != null)
                {
                    unitInfo.ClearAutoInfo();
                }
            }
        }

        public override void OnMissionOver()
        {
            if (m_Won)
            {
                // A fresh MissionInfo carries only the next level's ID and data. It is queued on
                // the "Data" channel before the state changes to a new Combat for it.
                MissionInfo mission = new MissionInfo();
                mission.m_MissionID = m_NextLevel.m_MissionID;
                mission.m_Data = m_NextLevel;

                MissionInfoEvent missionInfoEvent = new MissionInfoEvent(mission);

                MessagingManager.Instance.QueueMessage("Data", missionInfoEvent);

                GameManager.Instance.SoundManager.Clear();
                m_GameEntity.ShowLoading();

                m_GameEntity.ChangeState(new Combat(mission));
            }
            else
            {
                base.OnMissionOver();
            }
        }
    }
}
