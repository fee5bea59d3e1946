/*
 * Reports screen changes and level lifecycle events to Unity Analytics and mirrors each one to the
 * Facebook manager reached through GameManager.Instance. ReportScreen remembers the last screen,
 * so the next visit carries where the player came from. StageStart records the start time that
 * StageWin, StageLost and StageQuit subtract to get game_time, so it must run first for those
 * durations to mean anything. Level ids combine mission and phase as missionID + phaseId * 100.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;
using Revolution.Game.Info;
using Revolution.Game.Unit;
using System.Linq;

namespace Revolution.Game {
	public class AnalyticsManager : MonoBehaviour {

        /// <summary>
        /// Screen names passed to ReportScreen, for example through AnalyticsTracker's inspector
        /// field.
        /// </summary>
        public static class ScreenType
        {
            public const string MAIN_MENU = "main_menu";
            public const string MAIN_MENU_OPTIONS = "main_menu_options";
            public const string MAIN_MENU_EULA = "main_menu_eula";
            public const string MAIN_MENU_CREDITS = "main_menu_credits";
            public const string MAIN_MENU_SLOTS = "main_menu_slots";
            public const string LEVEL_SELECTION = "level_selection";
            public const string LEVEL_SELECTION_DETAIL = "level_selection_detail";
            public const string LEVEL_DEPLOY = "level_deploy";
            public const string GAME_PLAY = "game_play";
            public const string GAME_REPORT = "game_report";
            public const string PURCHASE_CHAPTER = "purchase_chapter";
        }


        /// <summary>
        /// Starts empty, so the first reported screen carries an empty from_screen.
        /// </summary>
        private string m_CurrentScreen = string.Empty;
        /// <summary>
        /// This is Time.unscaledTime taken at StageStart. Because unscaled time ignores the time
        /// scale, pausing or slowing the game does not shorten the reported game_time.
        /// </summary>
        private float m_CurrentGameTime;

        public void ReportScreen(string screen)
        {
            AnalyticsResult analyticsResult = AnalyticsEvent.ScreenVisit(screen, new Dictionary<string, object>
            {
                { "from_screen", m_CurrentScreen }
            });

            GameManager.Instance.FacebookManager.SendScreenVisitEvent(screen);
            // The field is updated only after sending, so the event just sent names the previous
            // screen, not this one.
            m_CurrentScreen = screen;
        }
        internal void StageStart(MissionInfo missionInfo, PlayerInfo playerInfo, bool retake)
        {
            m_CurrentGameTime = Time.unscaledTime;

            Dictionary<string, object> param = new Dictionary<string, object>();
            param["player_cp"] = playerInfo.CurrentPhase.m_CurrentCP;
            param["retake"] = retake;

            // Tallies deployed units per role name, skipping empty deploy slots. For example, two
            // units with role A and one with role B give {A: 2, B: 1}.
            Dictionary<string, object> unitDictionary = new Dictionary<string, object>();

            foreach (UnitInfo unitInfo in playerInfo.GetCurrentDeploy())
            {
                if (unitInfo == null)
                    continue;

                if (unitDictionary.ContainsKey(unitInfo.m_RoleName))
                {
                    // Values are stored as object, so the count is unboxed to int before it is
                    // incremented.
                    unitDictionary[unitInfo.m_RoleName] = ((int)unitDictionary[unitInfo.m_RoleName]) + 1;
                }
                else
                {
                    unitDictionary.Add(unitInfo.m_RoleName, 1);
                }
            }

            // The level id puts the phase in the hundreds. Mission 3 in phase 2 gives 3 + 2 * 100
            // = 203.
            AnalyticsResult analyticsResult = AnalyticsEvent.LevelStart(missionInfo.m_Data.m_MissionID + missionInfo.m_Data.m_PhaseId * 100, param);

            // The same param dictionary goes to both Unity and Facebook.
            GameManager.Instance.FacebookManager.SendStartLevelEvent(missionInfo.m_Data.m_MissionName, param);
        }

        public void StageWin(MissionInfo missionInfo, PlayerInfo playerInfo, bool retake, List<UnitController> allUnitsAlive)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();

            param["player_cp"] = playerInfo.CurrentPhase.m_CurrentCP;
            param["retake"] = retake;
            param["game_time"] = (Time.unscaledTime - m_CurrentGameTime);
            // The alive list is split by IsAuto into two counts. The counts add up to the list's
            // length.
            param["autos_alive"] = allUnitsAlive.Where(u => u.IsAuto).Count();
            param["humans_alive"] = allUnitsAlive.Where(u => u.IsAuto == false).Count();
            param["level_name"] = missionInfo.m_Data.m_MissionName;
            param["level_id"] = missionInfo.m_Data.m_MissionID + missionInfo.m_Data.m_PhaseId * 100;

            Dictionary<string, object> unitDictionary = new Dictionary<string, object>();

            foreach (UnitInfo unitInfo in playerInfo.GetCurrentDeploy())
            {
                if (unitInfo == null)
                    continue;

                if (unitDictionary.ContainsKey(unitInfo.m_RoleName))
                {
                    unitDictionary[unitInfo.m_RoleName] = ((int)unitDictionary[unitInfo.m_RoleName]) + 1;
                }
                else
                {
                    unitDictionary.Add(unitInfo.m_RoleName, 1);
                }
            }

            // One parameter set is sent to Unity as a level completion and to Facebook as both a
            // completed-level event and a win event.
            AnalyticsResult analyticsResult = AnalyticsEvent.LevelComplete(missionInfo.m_Data.m_MissionID + missionInfo.m_Data.m_PhaseId * 100, param);

            GameManager.Instance.FacebookManager.SendCompletedLevelEvent(missionInfo.m_Data.m_MissionName, param);
            GameManager.Instance.FacebookManager.SendWinEvent(missionInfo.m_Data.m_MissionName, param);
        }

        /// <summary>
        /// The payload has the same keys as a win; only the Unity and Facebook event types differ.
        /// </summary>
        public void StageLost(MissionInfo missionInfo, PlayerInfo playerInfo, bool retake, List<UnitController> allUnitsAlive)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param["player_cp"] = playerInfo.CurrentPhase.m_CurrentCP;
            param["retake"] = retake;
            param["game_time"] = (Time.unscaledTime - m_CurrentGameTime);
            param["autos_alive"] = allUnitsAlive.Where(u => u.IsAuto).Count();
            param["humans_alive"] = allUnitsAlive.Where(u => u.IsAuto == false).Count();
            param["level_name"] = missionInfo.m_Data.m_MissionName;
            param["level_id"] = missionInfo.m_Data.m_MissionID + missionInfo.m_Data.m_PhaseId * 100;

            AnalyticsResult analyticsResult = AnalyticsEvent.LevelFail(missionInfo.m_Data.m_MissionID + missionInfo.m_Data.m_PhaseId * 100, param);

            GameManager.Instance.FacebookManager.SendLoseEvent(missionInfo.m_Data.m_MissionName, param);

        }

        /// <summary>
        /// A quit adds retake_level to the win/lose keys and reaches Facebook as a custom retreat
        /// event.
        /// </summary>
        public void StageQuit(MissionInfo missionInfo, PlayerInfo playerInfo, bool retake, List<UnitController> allUnitsAlive)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param["player_cp"] = playerInfo.CurrentPhase.m_CurrentCP;
            param["retake"] = retake;
            param["retake_level"] = missionInfo.m_RetakeLevel;
            param["game_time"] = (Time.unscaledTime - m_CurrentGameTime);
            param["autos_alive"] = allUnitsAlive.Where(u => u.IsAuto).Count();
            param["humans_alive"] = allUnitsAlive.Where(u => u.IsAuto == false).Count();
            param["level_name"] = missionInfo.m_Data.m_MissionName;
            param["level_id"] = missionInfo.m_Data.m_MissionID + missionInfo.m_Data.m_PhaseId * 100;

            AnalyticsResult analyticsResult = AnalyticsEvent.LevelQuit(missionInfo.m_Data.m_MissionID + missionInfo.m_Data.m_PhaseId * 100, param);

            GameManager.Instance.FacebookManager.SendCustomEvent("fendabex_retreat_level", param);
        }

        internal void FinishedAd(MissionInfo mission, PlayerInfo playerInfo, int adLevel)
        {
            // mission_id is built from the MissionInfo's own m_MissionID, while level_id is built
            // from its data's m_MissionID; both add phaseId * 100.
            int missionID = mission.m_MissionID + mission.m_Data.m_PhaseId * 100;
            Dictionary<string, object> param = new Dictionary<string, object>() {
                { "mission_id", missionID },
                { "retake", mission.m_MissionState == MissionSelection.MissionState.RETAKE },
                { "retake_level", mission.m_RetakeLevel },
                { "ad_level", adLevel },

                { "player_cp", playerInfo.CurrentPhase.m_CurrentCP },
                { "level_name", mission.m_Data.m_MissionName },
                { "level_id", mission.m_Data.m_MissionID + mission.m_Data.m_PhaseId * 100 },

            };


            // Unity gets a rewarded ad-complete event plus a custom event that carries the
            // details.
            AnalyticsEvent.AdComplete(true);
            AnalyticsEvent.Custom("Ad_watched", param);

            GameManager.Instance.FacebookManager.SendCustomEvent("fendabex_videoad_watch_complete", param);
        }

    }
}
