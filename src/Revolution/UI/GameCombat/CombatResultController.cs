/*
 * Runs the end-of-mission screens. ShowResult fills the win or lose report, starts the matching
 * playlist and fires the Win or Lose animator trigger. BtNextScreen then steps from the mission
 * report to the unit report, then to an ad offer, then to mission over. WatchAd plays an ad, and
 * AdCallback saves the view count and adds the reward to the unit report. RegisterMessages and
 * UnregisterMessages add and remove the card refresh handler as a pair.
 */
using TortaRia.Core;
using TortaRia.Core.Messaging;
using TortaRia.Core.Messaging.EventSystem;
using TortaRia.UI;
using DarkTonic.MasterAudio;
using I2.Loc;
using Revolution.Game;
using static Revolution.Game.AdManager;
using Revolution.Game.Info;
using Revolution.Game.Rewards;
using Revolution.Game.Unit;
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Messaging = Revolution.Game.Messaging;
namespace Revolution.UI.GameCombat
{
    public class CombatResultController : MonoBehaviour
    {
        [SerializeField] MissionReport m_MissionReportWin;
        [SerializeField] MissionReport m_MissionReportLose;
        [SerializeField] UnitReportController m_UnitReportController;
        [SerializeField] Animator m_Animator;
        [SerializeField] CombatHUDController m_CombatHUDController;

        bool m_MissionFailed;
        /// <summary>
        /// When false, the mission report's Next button ends the mission without showing the unit
        /// report.
        /// </summary>
        bool m_ShowReport;
        ResultScreen m_CurrentResultScreen;
        bool m_HasSeenAd;
        /// <summary>
        /// Kept so a failed ad can make the same button interactable again.
        /// </summary>
        Button m_AdButton;
        enum ResultScreen
        {
            RESULT = 0,
            MISSION_REPORT = 1,
            UNIT_REPORT = 2
        }
        /// <summary>
        /// Animator parameter hashes are computed once per instance rather than hashing the strings
        /// on every trigger.
        /// </summary>
        int m_MissionRestartHash = Animator.StringToHash("Restart");
        int m_MissionWinHash = Animator.StringToHash("Win");
        int m_MissionLoseHash = Animator.StringToHash("Lose");
        int m_MissionUnitHash = Animator.StringToHash("Unit");

        /// <summary>
        /// Both calls use the same channel, event name and handler, so removal matches the earlier
        /// registration.
        /// </summary>
        internal void RegisterMessages()
        {
            MessagingManager.Instance.RegisterEvent("UI", "RefreshCurrentUnit", ReloadUnitCard);
        }
        internal void UnregisterMessages()
        {
            MessagingManager.Instance.UnregisterEvent("UI", "RefreshCurrentUnit", ReloadUnitCard);
        }
        /// <summary>
        /// The Restart trigger resets the animator so the next result starts from its initial
        /// state.
        /// </summary>
        void OnDisable()
        {
            m_Animator.SetTrigger(m_MissionRestartHash);
        }
        /// <summary>
        /// The finish event is dispatched only after both objects are hidden.
        /// </summary>
        public void HideResultScreen()
        {
            m_UnitReportController.gameObject.SetActive(false);
            gameObject.SetActive(false);
            MessagingManager.Instance.DispatchEvent("GamePlay", Messaging.CombatEvent.COMBAT_RESULT_FINISH_INTERACTION);
        }

        /// <summary>
        /// playerInfo is read on a win, so it must be supplied then; the unit report is set up only
        /// when the current phase is not null. On a loss it may stay null.
        /// </summary>
        internal void ShowResult(MissionInfo missionInfo, PlayerInfo playerInfo = null, bool report = true)
        {
            m_ShowReport = report;
            gameObject.SetActive(true);
            GameManager.Instance.Analytics.ReportScreen("game_report");
            if (missionInfo.m_MissionAccomplished)
            {
                m_MissionReportWin.Set(missionInfo);
                MasterAudio.StartPlaylist("Victory");
            }
            else
            {
                m_MissionReportLose.Set(missionInfo);
                MasterAudio.StartPlaylist("Defeat");
            }
            m_CurrentResultScreen = ResultScreen.MISSION_REPORT;
            if (missionInfo.m_MissionAccomplished)
            {
                // Reset per win so the unit report offers the ad again on each new result, and
                // an earlier defeat no longer skips it.
                m_HasSeenAd = false;
                m_MissionFailed = false;
                PhaseInfo phase = playerInfo.CurrentPhase;
                if (phase != null)
                {
                    m_UnitReportController.Setup(phase.m_UnitsAvailable, phase.m_CurrentDeploy, missionInfo.m_Data.m_CPPrize);
                }
                m_Animator.SetTrigger(m_MissionWinHash);
            }
            else
            {
                // Cleared again by the next win, so only a failed mission's Next press on the
                // mission report ends the mission.
                m_MissionFailed = true;
                m_Animator.SetTrigger(m_MissionLoseHash);
            }
        }

        /// <summary>
        /// A win with a report takes three presses: unit report, then ad offer, then mission over.
        /// A loss, or a result shown with report false, ends on the first press.
        /// </summary>
        public void BtNextScreen()
        {
            switch (m_CurrentResultScreen)
            {
                case ResultScreen.MISSION_REPORT:
                    {
                        if (m_MissionFailed || !m_ShowReport)
                        {
                            m_CombatHUDController.BtMissionOver();
                        }
                        else
                        {
                            m_CurrentResultScreen = ResultScreen.UNIT_REPORT;
                            m_Animator.SetTrigger(m_MissionUnitHash);
                        }
                        break;
                    }
                case ResultScreen.UNIT_REPORT:
                    {
                        if (m_HasSeenAd)
                        {
                            m_CombatHUDController.BtMissionOver();
                        }
                        else
                        {
                            m_HasSeenAd = true;
                            m_UnitReportController.ShowAdRequest();
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// The button is disabled while the ad runs, and only a Failed result re-enables it.
        /// </summary>
        public void WatchAd(Button button)
        {
            m_AdButton = button;
            m_AdButton.interactable = false;
            GameManager.Instance.AdManager.ShowAd(AdCallback);
        }

        /// <summary>
        /// On Finished, the seen count goes up by one but is capped at the number of prizes: with 3
        /// prizes and a count already at 3, it stays 3. The slot is saved before and again after
        /// the reward is calculated. Item1 units become cards and Item2 updates CP. Any other
        /// result leaves the button disabled.
        /// </summary>
        private void AdCallback(UnityEngine.Advertisements.ShowResult res)
        {
            switch (res)
            {
                case UnityEngine.Advertisements.ShowResult.Finished:
                    {

                        AdSeen adSeen = GameManager.Instance.SaveManager.BindSlotData<AdSeen>("AdSeen");
                        adSeen.m_SeenTimes = Math.Min(adSeen.m_SeenTimes + 1, GameManager.Instance.AdManager.Prizes.Length);
                        GameManager.Instance.SaveManager.SaveSlotData();
                        PlayerInfo playerInfo = GameManager.Instance.SaveManager.BindSlotData<PlayerInfo>("PlayerInfo");
                        var rewards = RewardController.CalculateAdReward(playerInfo, GameManager.Instance.AdManager.Prizes, adSeen.m_SeenTimes);
                        GameManager.Instance.SaveManager.SaveSlotData();

                        foreach (var unit in rewards.Item1)
                        {
                            m_UnitReportController.AddCard(unit, true);
                        }

                        m_UnitReportController.UpdateCP(rewards.Item2);
                        m_UnitReportController.HideAdRequest();
                        GameManager.Instance.Analytics.FinishedAd(m_CombatHUDController.m_CombatController.Mission, playerInfo, adSeen.m_SeenTimes);
                        break;
                    }
                case UnityEngine.Advertisements.ShowResult.Failed:
                    {
                        ToastMessage.ShowToast(LocalizationManager.GetTermTranslation("GeneralUI/txt_errorAd"));
                        m_AdButton.interactable = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Handles the RefreshCurrentUnit UI event. The event argument is not used.
        /// </summary>
        internal void ReloadUnitCard(SimpleEvent simpleEvent)
        {
            m_UnitReportController.ReloadUnitCard();
        }
    }
}
