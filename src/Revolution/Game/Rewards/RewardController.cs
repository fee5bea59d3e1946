/*
 * Grants units after a mission and for ad prizes. Retake missions with reward data take the retake
 * path, which draws distinct roles from the latest won mission's retake table. Every other mission
 * takes the progression path: it claims surviving auto units, adds hero spawns and rolls from
 * weighted tables whose cumulative totals SetRuntimes fills first. Ad rewards pick a prize by
 * watch count and add its CP and units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Revolution.Game.Data;
using Revolution.Game.Info;
using Revolution.Game.Map;
using Revolution.Game.MissionSelection;
using Revolution.Game.Unit; 
using UnityEngine; 
using Object = UnityEngine.Object;

namespace Revolution.Game.Rewards { 
    public static class RewardController{
        internal static void CalculateReward(PlayerInfo playerInfo, MissionInfo missionInfo, EnemySpawnData[] enemySpawnData, List<UnitController> playerUnitsAlive) {
            if (missionInfo.m_MissionState == MissionState.RETAKE && missionInfo.m_Data.m_RewardData) {
                CalculateMissionRetakeReward(playerInfo, missionInfo, missionInfo.m_Data.m_RewardData.m_UnitsPerRetake);
            } else {
                CalculateMissionProgressionReward(playerInfo, missionInfo, enemySpawnData, playerUnitsAlive);
            }
        }

        private static void CalculateMissionProgressionReward(PlayerInfo playerInfo, MissionInfo missionInfo,
                                                              EnemySpawnData[] enemySpawnData, List<UnitController> playerUnitsAlive)
        {
            // Int Random.Range excludes the upper bound, so this is always 1 unless the reward
            // data check sets it to 0.
            int numberOfUnits = UnityEngine.Random.Range(1, 2);

            int playerUnitsAliveCount = playerUnitsAlive.Count;
            int team = GameManager.Instance.TeamLayerManager.NameToLayer("Sovereigns");

            for (int i = 0; i < playerUnitsAliveCount; i++)
            {
                UnitController unitController = playerUnitsAlive[i];
                // An auto unit not already in the phase's available list moves to Sovereigns, is
                // flagged new, is added by level and role, is counted as stolen and loses its
                // pilot.
                if (unitController.IsAuto)
                {
                    PhaseInfo phaseInfo = playerInfo.CurrentPhase;
                    if (!phaseInfo.m_UnitsAvailable.Contains(unitController.m_UnitInfo))
                    {
                        unitController.m_UnitInfo.m_Team=team;
                        unitController.m_UnitInfo.m_IsNew = true;
                        unitController.m_UnitInfo.m_NewReward = true;
                        playerInfo.AddUnit(unitController.m_UnitInfo.m_CurrentLevel, unitController.m_UnitInfo.m_Role,team);
                       missionInfo.m_AutosStolen+=1;
                       unitController.m_UnitInfo.m_PilotInfo = null;
                        
                    }
                }
            }
        
            RewardUnitsPerActData data = missionInfo.m_Data.m_RewardData;
            
            // A mission without reward data (a retake can fall back here) rolls no unit.
            if (data)
            {
                // Must run before SortReward, which compares its roll with the totals written
                // here.
                data.SetRuntimes();
            }
            else
            {
                numberOfUnits = 0;
            }

            
            for (int i = 0; i < enemySpawnData.Length; i++)
            {
                // Heroe team spawns are added to the player; snipers are added only while the
                // phase id is 2.
                if (enemySpawnData[i].Team == "Heroe")
                {
                    if (enemySpawnData[i].Role == "Sniper")
                    {
                        if (playerInfo.CurrentPhase.m_PhaseId == 2)
                        {
                            playerInfo.AddUnit(enemySpawnData[i].m_Level, enemySpawnData[i].Role, enemySpawnData[i].Team);
                        }
                    }
                    else
                    {
                        playerInfo.AddUnit(enemySpawnData[i].m_Level, enemySpawnData[i].Role, enemySpawnData[i].Team);
                    }
                }
            }
            
            

            for (int i = 0; i < numberOfUnits; i++)
            {
                SortReward(playerInfo, data);
            }
        }

        /// <summary>
        /// One roll picks both role and level. Roles 0.5, 0.3, 0.2 become totals 0.5, 0.8, 1.0, and
        /// levels 0.6, 0.4 become 0.6, 1.0, so a roll of 0.65 gives the second role at the second
        /// level. A roll above the last total, or a role hit with no level hit, adds nothing.
        /// </summary>
        private static void SortReward(PlayerInfo playerInfo, RewardUnitsPerActData rewardData)
        {
            float prob =  UnityEngine.Random.Range(0f, 1f);

            for (int i = 0; i < rewardData.m_UnitsToSort.Length; ++i) {
                RewardUnitRole unitRole = rewardData.m_UnitsToSort[i];
                if (prob < unitRole.m_PercentRuntime) {
                    for (int j = 0; j < rewardData.m_UnitsLevelToSort.Length; ++j) {
                        RewardUnitLevel unitLevel = rewardData.m_UnitsLevelToSort[j];
                        if (prob < unitLevel.m_PercentRuntime) { 
                            playerInfo.AddUnit(unitLevel.m_Level, unitRole.m_Role, unitRole.m_Team);
                            break;
                        }
                    }
                    break;
                }
            }
        }
        
        
        public static void CalculateMissionRetakeReward(PlayerInfo playerInfo, MissionInfo playedMission, int enemiesToSort) {
            // The retake table comes from the latest mission won in the current phase.
            MissionInfo missionInfo = playerInfo.GetLatestMissionWondInPhase();
            
            if(missionInfo != null && missionInfo.m_Data) {
                MissionData missionData = missionInfo.m_Data;
                if (missionData) {
                    RewardUnitsPerActData rewardData = missionData.m_RetakeRewardData;

                    RewardUnitRole[] unitsToSort=rewardData.m_UnitsToSort;
                    RewardUnitLevel[] unitsLevelToSort=rewardData.m_UnitsLevelToSort;
                    
                    // These are candidate role indices, used to avoid picking the same role twice;
                    // so no more units are given than the table has roles.
                    List<int> idList = new List<int>(unitsToSort.Length);

                    for (int i = 0; i < unitsToSort.Length; ++i) {
                        idList.Add(i);
                    }

                    // Each pick comes from slot i onward, and slot i is then copied into the
                    // picked slot, so roles never repeat. With [0,1,2] and slot 2 picked, the list
                    // becomes [0,1,0], and the next pick draws from slots 1 and 2.
                    for (int i = 0; i < enemiesToSort && i < idList.Count; i++) {
                        int randomIndex = UnityEngine.Random.Range(i, idList.Count);
                        int idToPop = idList[randomIndex];
                        RewardUnitRole unitRole = unitsToSort[idToPop];

                        // Levels are drawn uniformly and may repeat; no shares are used on this
                        // path.
                        int index = UnityEngine.Random.Range(0, unitsLevelToSort.Length);
                        RewardUnitLevel unitLevel = unitsLevelToSort[index];

                        playerInfo.AddUnit(unitLevel.m_Level, unitRole.m_Role, unitRole.m_Team);
                        idList[randomIndex] = idList[i];
                    }
                }
            }
        }

        internal static Tuple<List<UnitInfo>, int> CalculateAdReward(PlayerInfo playerInfo, AdManager.Prize[] prizes, int times) { 
            // Watch count is capped at the prize count and becomes an index: 1 gives prize 0, and
            // 5 with 3 prizes gives prize 2.
            times = Math.Min(times, prizes.Length) - 1;

            AdManager.Prize p = prizes[times];
            playerInfo.CurrentPhase.m_CurrentCP += p.m_ExtraCP;

            List<UnitInfo> unitInfoList = new List<UnitInfo>();
            

            // Ordering by a random key and taking the first entry picks one unit entry at random.
            AdManager.Prize.Unit unit = p.m_UnitSort.ToList().OrderBy(u => UnityEngine.Random.value).First();
                    
            // Units are added only for a fixed-role entry; a random-role entry leaves the list
            // empty.
            for (int j = 0; j < unit.m_Amount; ++j) { 
                int team = GameManager.Instance.TeamLayerManager.NameToLayer("Sovereigns");
                
                if (!unit.m_RandomRole) { // Force role 
                    team = unit.m_Team;
                    UnitInfo info = playerInfo.AddUnit(unit.m_Level, unit.m_Role, team);
                    unitInfoList.Add(info);
                }
                // Else ignore it and keep random.
            }
             
            return new Tuple<List<UnitInfo>, int>(unitInfoList, p.m_ExtraCP);
        }
    }
}
