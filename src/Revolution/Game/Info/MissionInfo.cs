/*
 * Saved campaign progress: PlayerInfo holds two PhaseInfo entries, each with fifteen MissionInfo
 * records, a nine-slot deploy grid and a unit roster. Init must run once to build that layout, and
 * m_NeedToInitialize stays true until then. After that, every query and unit addition acts on
 * CurrentPhase, which is chosen by a phase id clamped to 1 or 2. addData attaches runtime
 * MissionData to the matching record, and new units go through SetNewUnit, which also checks the
 * auto-collector achievement. HasAllAutoTypesInThisSequence and HasUniqueUnitsDeploy share one
 * scratch HashSet and clear it before each use.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Revolution.Game.Data;
using Revolution.Game.MissionSelection;
using Revolution.Game.Unit;

using UnityEngine;

namespace Revolution.Game.Info
{
    /// <summary>
    /// Progress record for one mission; m_Data is excluded from serialization and is only filled at
    /// runtime by addData.
    /// </summary>
    [Serializable]
    public class MissionInfo
    {
        public int m_MissionID;
        public MissionState m_MissionState;

        public int m_RetakeLevel;

        public int m_StarsEarned;
        public long m_TimeTaken;
        public int m_RoundsTaken;
        public int m_EnemiesDefeated;
        public int m_AlliesDefeated;
        public int m_AutosStolen;
        public bool m_SecondaryQuestDone;
        public bool m_MissionAccomplished;
        public int m_PlayedCount;
        [NonSerialized]
        public MissionData m_Data;
    }
    /// <summary>
    /// Built with m_NeedToInitialize set, so units added before Init are flagged new by SetNewUnit
    /// but are neither stored in a roster nor levelled.
    /// </summary>
    [Serializable]
    public class PlayerInfo
    {
        /// <summary>
        /// Stored 1-based; CurrentPhase subtracts 1 to index m_Phases.
        /// </summary>
        private int m_CurrentPhaseId = 1;
        public bool m_NeedToInitialize;

        /// <summary>
        /// Mission index set by SetLatestMissionPlayed; one value is kept for both phases and is
        /// read against whichever phase is current.
        /// </summary>
        private int m_LatestMissionPlayedId;
        /// <summary>
        /// Scratch set of role ids; InitSequenceGroupHolder recreates it when null and clears it
        /// otherwise.
        /// </summary>
        [NonSerialized]
        private HashSet<int> m_SequenceGroup;
        public PhaseInfo[] m_Phases;

        /// <summary>
        /// Once true, SetNewUnit skips the achievement check for all later units.
        /// </summary>
        private bool m_AutoCollectorAccomplished;

        public PlayerInfo()
        {
            m_NeedToInitialize = true;
        }

        /// <summary>
        /// Builds fresh state. Phases 1 and 2 each start with 150 CP, fifteen BLOCKED missions (ids
        /// 0 to 14) of which only mission 0 is made AVAILABLE, and nine empty deploy slots; then
        /// each receives its default units. It also resets the current phase to 1 and the latest
        /// played mission to 0.
        /// </summary>
        public void Init()
        {
            m_CurrentPhaseId = 1;
            m_NeedToInitialize = false;
            m_SequenceGroup = new HashSet<int>();
            m_LatestMissionPlayedId = 0;
            m_Phases = new PhaseInfo[2];
            for (var i = 0; i < 2; i++)
            {
                var phaseInfo = new PhaseInfo();
                phaseInfo.m_PhaseId = i + 1;
                // Starting budget before the defaults are paid for; AddUnitToDeploy deducts each
                // default unit's CP from it.
                phaseInfo.m_CurrentCP = 150;
                var missionsInfo = new MissionInfo[15];
                for (var j = 0; j < missionsInfo.Length; j++)
                {
                    missionsInfo[j] = new MissionInfo()
                    {
                        m_MissionID = j,
                        m_MissionState = MissionState.BLOCKED
                    };
                }
                phaseInfo.m_MissionsInfo = missionsInfo;
                UnitInfo[] initDeploy = new UnitInfo[9];
                for (var k = 0; k < initDeploy.Length; k++)
                {
                    initDeploy[k] = null;
                }
                phaseInfo.m_CurrentDeploy = initDeploy;
                phaseInfo.m_MissionsInfo[0].m_MissionState = MissionState.AVAILABLE;
                // Must run after m_CurrentDeploy is assigned, because AddUnitToDeploy writes each
                // unit into its grid slot.
                LoadDefaultUnits(phaseInfo);
                m_Phases[i] = phaseInfo;
            }
        }
        public UnitInfo[] GetCurrentDeploy()
        {
            return CurrentPhase.m_CurrentDeploy;
        }

        public int GetDoneMissionsCount()
        {
            return CountMission(MissionState.DONE);
        }

        /// <summary>
        /// Finds the record by data.m_PhaseId - 1 and data.m_MissionID, so a phase id outside 1 to
        /// 2 or a mission id outside 0 to 14 throws IndexOutOfRangeException.
        /// </summary>
        public void addData(MissionData data)
        {
            var currPhase = m_Phases[data.m_PhaseId - 1];
            var currMission = currPhase.m_MissionsInfo[data.m_MissionID];
            currMission.m_MissionID = data.m_MissionID;
            currMission.m_Data = data;
        }

        public int GetRetakeMissionsCount()
        {
            return CountMission(MissionState.RETAKE);
        }

        /// <summary>
        /// Counts within CurrentPhase only; for example, missions 0 and 2 DONE in phase 1 gives 2,
        /// whatever phase 2 holds.
        /// </summary>
        private int CountMission(MissionState state)
        {
            int count = 0;
            var missionInfos = CurrentPhase.m_MissionsInfo;
            for (int i = 0; i < missionInfos.Length; i++)
            {
                if (missionInfos[i].m_MissionState == state)
                {
                    count++;
                }
            }

            return count;
        }


        /// <summary>
        /// Scans from the last index down, so it returns the highest-indexed DONE mission (DONE at
        /// 0, 1 and 4 gives mission 4), or null when none is DONE.
        /// </summary>
        public MissionInfo GetLatestMissionWondInPhase()
        {
            var mission = CurrentPhase.m_MissionsInfo;
            for (int i = mission.Length - 1; i >= 0; i--)
            {
                if (mission[i].m_MissionState == MissionState.DONE)
                {
                    return mission[i];
                }
            }

            return null;
        }

        public MissionInfo GetLatestMissionPlayedInPhase()
        {
            var mission = CurrentPhase.m_MissionsInfo;
            // An out-of-range id, such as a negative value, returns null instead of throwing.
            if (m_LatestMissionPlayedId >= 0 && m_LatestMissionPlayedId < mission.Length)
            {
                return mission[m_LatestMissionPlayedId];
            }

            return null;
        }

        /// <summary>
        /// Missions infos indexed by mission index.
        /// </summary>
        public MissionInfo GetMissionInfo(int missionId)
        {
            var mission = CurrentPhase.m_MissionsInfo;
            if (missionId >= 0 && missionId < mission.Length)
            {
                return mission[missionId];
            }
            return null;
        }

        /// <summary>
        /// Replaces the roster with a new list and deploys each default config; GetDefaultUnits
        /// only has entries for phase ids 1 and 2 and returns null for any other.
        /// </summary>
        private void LoadDefaultUnits(PhaseInfo phase)
        {
            phase.m_UnitsAvailable = new List<UnitInfo>();
            var config = phase.GetDefaultUnits();
            for (var i = 0; i < config.Length; i++)
            {
                var deployConfig = config[i];
                AddUnitToDeploy(phase, deployConfig);
            }
        }

        /// <summary>
        /// Creates a unit from team and role names, pays its CP out of the phase budget, and puts
        /// it both in the roster and in deploy slot m_GridPosition, which must lie within the
        /// nine-slot array.
        /// </summary>
        private void AddUnitToDeploy(PhaseInfo phase, DeployConfig dConfig)
        {
            var unitInfo = new UnitInfo();
            unitInfo.SetInitial(dConfig.m_Team, dConfig.m_Role);

            // The status CP value is truncated to int by the cast before it is subtracted.
            phase.m_CurrentCP -= (int)unitInfo.CurrentStatus.m_CP;
            phase.m_UnitsAvailable.Add(unitInfo);
            phase.m_CurrentDeploy[dConfig.m_GridPosition] = unitInfo;
        }

        /// <summary>
        /// Overload that takes role and team names; unlike the integer overload, it does not return
        /// the created unit.
        /// </summary>
        internal void AddUnit(int level, string role, string team = "Sovereigns")
        {
            var info = new UnitInfo();
            info.SetInitial(team, role);
            SetNewUnit(info, level);
        }

        internal UnitInfo AddUnit(int level, int role, int team)
        {
            var info = new UnitInfo();
            info.SetInitial(team, role);
            SetNewUnit(info, level);
            return info;
        }

        /// <summary>
        /// Clamps on both read and write, and the getter stores the clamped value back, so the
        /// field is within 1 to 2 after any access through this property.
        /// </summary>
        public int CurrentPhaseId
        {
            get
            {
                m_CurrentPhaseId = Mathf.Clamp(m_CurrentPhaseId, 1, 2);
                return m_CurrentPhaseId;
            }
            internal set { m_CurrentPhaseId = Mathf.Clamp(value, 1, 2); }
        }

        /// <summary>
        /// Reads the field directly rather than the clamped property, and needs m_Phases filled by
        /// Init or by loaded data.
        /// </summary>
        public PhaseInfo CurrentPhase
        {
            get { return m_Phases[m_CurrentPhaseId - 1]; }
        }

        /// <summary>
        /// Every unit is flagged new and as a new reward. Only after initialization is it added to
        /// the current roster, checked for the achievement and levelled: level 3 calls LevelUp
        /// twice (i = 1 and 2), while level 1 or below calls it never.
        /// </summary>
        private void SetNewUnit(UnitInfo info, int level)
        {
            info.m_IsNew = true;
            info.m_NewReward = true;
            //Do not set new reward if on initialization
            if (!m_NeedToInitialize)
            {
                var phase = CurrentPhase;
                phase.m_UnitsAvailable.Add(info);
                if (!m_AutoCollectorAccomplished)
                {
                    // Rescans the whole roster on each new unit until the check first succeeds;
                    // after that the flag stays true.
                    m_AutoCollectorAccomplished = HasAllAutoTypesInThisSequence(phase.m_UnitsAvailable);
                    if (m_AutoCollectorAccomplished)
                    {
                        GameManager.Instance.PlayService.ReportAchievement("ACHIEVEMENT_ID_PLACEHOLDER");
                    }
                }

                if (level > 1)
                {
                    for (int i = 1; i < level; i++)
                    {
                        info.LevelUp();
                    }
                }
            }
        }

        /// <summary>
        /// Collects the distinct m_Role values of non-null auto units and returns true as soon as
        /// four are seen. Repeats of a role count once, and an empty or all-null sequence returns
        /// false.
        /// </summary>
        public bool HasAllAutoTypesInThisSequence(IEnumerable<UnitInfo> units)
        {
            InitSequenceGroupHolder();

            foreach (var unit in units)
            {
                if (unit != null && unit.IsAuto)
                {
                    m_SequenceGroup.Add(unit.m_Role);

                    if (m_SequenceGroup.Count == 4)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void InitSequenceGroupHolder()
        {
            if (m_SequenceGroup == null)
            {
                m_SequenceGroup = new HashSet<int>();
            }
            else
            {
                m_SequenceGroup.Clear();
            }
        }

        public void SetLatestMissionPlayed(int missionPlayedId)
        {
            m_LatestMissionPlayedId = missionPlayedId;
        }

        /// <summary>
        /// Every deploy slot of the current phase must be filled and no role may repeat; an empty
        /// slot or a second unit with an already seen role returns false at once.
        /// </summary>
        public bool HasUniqueUnitsDeploy()
        {
            InitSequenceGroupHolder();

            foreach (var unitInfo in CurrentPhase.m_CurrentDeploy)
            {
                if (unitInfo == null)
                {
                    return false;
                }
                if (m_SequenceGroup.Contains(unitInfo.m_Role))
                {
                    return false;
                }

                m_SequenceGroup.Add(unitInfo.m_Role);
            }

            return true;
        }
    }
    /// <summary>
    /// Default placement entry: a deploy grid slot index plus the role and team names passed to
    /// UnitInfo.SetInitial.
    /// </summary>
    public class DeployConfig
    {
        public int m_GridPosition;
        public string m_Role;
        public string m_Team;

        public DeployConfig(int m_GridPosition, string m_Role, string m_Team)
        {
            this.m_GridPosition = m_GridPosition;
            this.m_Role = m_Role;
            this.m_Team = m_Team;
        }
    }
    /// <summary>
    /// Per-phase state: remaining CP, mission records indexed by mission index, owned units, and
    /// the deploy grid, where null marks an empty slot.
    /// </summary>
    [Serializable]
    public class PhaseInfo
    {
        public int m_CurrentCP;
        public int m_PhaseId;
        public MissionInfo[] m_MissionsInfo;//indexed by mission index.
        public List<UnitInfo> m_UnitsAvailable;
        public UnitInfo[] m_CurrentDeploy;

        /// <summary>
        /// Phase 1 defaults: four units in deploy slots 5, 3, 1 and 7.
        /// </summary>
        [NonSerialized]
        static readonly DeployConfig[] m_DefaultUnitsPhase1 = {
                                                            new DeployConfig(5, "Soldier","Heroe"),
                                                            new DeployConfig(3, "Medic","Heroe"),
                                                            new DeployConfig(1, "Engineer","Heroe"),
                                                            new DeployConfig(7, "Pilot","Heroe")
                                                        };

        /// <summary>
        /// Phase 2 defaults: three units in slots 4, 2 and 8, two of them sharing a role.
        /// </summary>
        [NonSerialized]
        static readonly DeployConfig[] m_DefaultUnitsPhase2 = {
                                                            new DeployConfig(4, "Sniper","Mountain"),
                                                            new DeployConfig(2, "Rebel","Mountain"),
                                                            new DeployConfig(8, "Rebel","Mountain")
                                                        };

        /// <summary>
        /// Returns the shared static arrays, so any change to a returned array affects every later
        /// caller.
        /// </summary>
        public DeployConfig[] GetDefaultUnits()
        {
            if (m_PhaseId == 1)
                return m_DefaultUnitsPhase1;

            if (m_PhaseId == 2)
                return m_DefaultUnitsPhase2;

            return null;
        }
    }
}
