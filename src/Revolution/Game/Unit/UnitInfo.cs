/*
 * Keeps a unit's serializable record: identity, team and role layers, alignment, talents, level
 * and XP, and the layered stats behind CurrentStatus. SetInitial builds a new unit: it loads its
 * UnitData, chooses a name, draws one random base modifier and draws random talents. Tile and
 * talent modifiers are pushed in from UnitController, and SetTalentModifiers always folds in the
 * pilot modifier. Level-up and talent picks switch the talents' available flags. AquireTalent
 * saves through the save manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Revolution.Game.GameLayers;
using Revolution.Game.GameTalents;

namespace Revolution.Game.Unit
{
    [Serializable]
    public class UnitInfo
    {
        /// <summary>
        /// Pilot record for auto units; ClearAutoInfo drops it.
        /// </summary>
        public UnitInfo m_PilotInfo;
        public string m_Name;
        public string m_FullName;
        [NonSerialized] public UnitController m_Controller;
        
        [NonSerialized] public UnitData m_Data;

        [RoleLayer] 
        public int m_Role;
        
        public string m_RoleName;
        [TeamLayer]
        public int m_Team;
        internal Alignment m_Alignment;
        
        public List<TalentInfo> m_TalentsSet;
        public bool m_Target;
        [NonSerialized] 
        public bool m_NewReward;
        public bool m_IsNew;

        public int m_SpritePortraitId = -1;
        public int m_PortraitId;

        public int m_CurrentLevel;
        public int m_PreviousLevel;

        public int m_CurrentXp;
        public int m_PreviousXp;
        
        public StatusSet m_BaseStatusSort;

        StatusSet m_BaseStatus;
        StatusSet m_LevelModifier;
        [NonSerialized]
        public AttributeSet m_CurrentAttributeSet;
        StatusSet m_CurrentTileStatus;
        StatusSet m_CurrentTalentsModifiers;
        StatusSet m_PilotTalentModifier;
        
        public StatusSet CurrentStatus
        {
            get
            {
                // Final stats are basic stats plus the current tile modifiers plus the talent
                // modifiers, where the talent modifiers already include the pilot's part.
                return m_BasicStatusSet + m_CurrentTileStatus + m_CurrentTalentsModifiers;
            }
        }

        StatusSet m_BasicStatusSet
        {
            get
            {
                // For example, a level 3 unit gets its base stats, its drawn base modifier and
                // twice the level modifier.
                return m_BaseStatus + m_BaseStatusSort + (m_CurrentLevel - 1) * m_LevelModifier;
            }
        }

        public void ClearStatus()
        {
            var temp = new StatusSet();
            m_BaseStatus = temp;
            m_LevelModifier = temp;
            m_BaseStatusSort = temp;
            m_CurrentAttributeSet = new AttributeSet(0);
            m_PilotTalentModifier = new StatusSet();
        }

        internal void SetTalentModifiers(StatusSet talentStatus)
        {
            // The pilot modifier is added here, so the stored talent modifiers always include it.
            talentStatus += m_PilotTalentModifier;
            m_CurrentTalentsModifiers = talentStatus;
        }

        internal void SetTileStatus(StatusSet tileStatus)
        {
            m_CurrentTileStatus = tileStatus;
        }

        internal void LoadData()
        {
            m_Data = GameManager.Instance.UnitLibrary.Get(m_Team, m_Role);
            if (m_Data == null)
            {
                string teamName = GameManager.Instance.TeamLayerManager.LayerToName(m_Team);
                string roleName = GameManager.Instance.RoleLayerManager.LayerToName(m_Role);
                Debug.LogErrorFormat("Current unit doesn't exist {0}  - {1} ", roleName, teamName);
            }
        }


        internal void SetData(UnitData data)
        {
            m_Data = data;
            m_Team = data.m_Team;
        }

        internal void SetInitial(string team, string role)
        {
            int teamLayer = GameManager.Instance.TeamLayerManager.NameToLayer(team);
            int roleLayer = GameManager.Instance.RoleLayerManager.NameToLayer(role);
            SetInitial(teamLayer, roleLayer);
        }

        internal void SetInitial(int team, int role)
        {
            m_Role = role;
            m_Team = team;
            // Must precede LoadData and naming, since the data lookup uses team and role, and the
            // hero check reads m_Data.
            m_CurrentLevel = m_PreviousLevel = 1;
            LoadData();
            m_RoleName = GameManager.Instance.RoleLayerManager.LayerToName(role).ToLower();
            if (team == GameManager.Instance.TeamLayerManager.NameToLayer("Heroe") || !string.IsNullOrEmpty(m_Data.m_HeroeName))
            {
                m_Name = m_FullName = m_Data.m_HeroeName;
            }
            else if (m_RoleName.Contains("auto"))
            {
                m_Name = m_RoleName;
                m_FullName = m_RoleName;
            }
            else
            {
                // Other units get their name from the name list library, which is passed this
                // record.
                GameManager.Instance.UnitNameListLibrary.GetName(this);
            }

            m_BaseStatusSort = m_Data.m_BaseModifiers[UnityEngine.Random.Range(0, m_Data.m_BaseModifiers.Length)];
            
            m_BaseStatus = m_Data.m_BaseStatus;
            m_LevelModifier = m_Data.m_LevelModifier;

            GenerateUnitTalents();
          
        }

        void GenerateUnitTalents()
        {
            // The base talent is acquired from the start but not available for picking. Levels 2
            // and 3 each get two random talents, so a unit can hold up to five.
            m_TalentsSet = new List<TalentInfo>();

            if (m_Data.m_BaseTalent)
            {
                var baseTalent = new TalentInfo(m_Data.m_BaseTalent.m_TalentName);
                baseTalent.m_Aquired = true;
                baseTalent.m_Available = false;
                m_TalentsSet.Add(baseTalent);
            }

        
            for (int i = 2; i <= 3; i++)
            {
              AddSortTalentsByLevel(i, 2);
            }
        }

        void AddSortTalentsByLevel(int level, int  talentsToSort)
        {
            List<TalentData> talentsForLevel = new List<TalentData>();
            
            talentsForLevel.AddRange( GameManager.Instance.TalentLibrary.GetTalentsByLevel(level));

            for (int i=0; i < talentsToSort; i++)
            {
                int randomTalentForLevel = UnityEngine.Random.Range(0, talentsForLevel.Count);
                m_TalentsSet.Add(new TalentInfo(talentsForLevel[randomTalentForLevel].m_TalentName));
                // Removing each drawn talent keeps the picks for a level distinct, so the library
                // needs at least talentsToSort talents for that level.
                talentsForLevel.RemoveAt(randomTalentForLevel);
            }
            
        }
        
     
        internal bool IsAuto
        {
            get { return GameManager.Instance.RoleLayerManager.LayerToName(m_Role).Contains("Auto"); }
        }

        public void RemovePilotModifier(TalentInfo t)
        {
            // Subtracts the old pilot part from the stored modifiers before swapping it. For
            // example, stored T+P with a new pilot Q becomes T, and SetTalentModifiers then adds Q
            // to give T+Q.
            var statusToSet = m_CurrentTalentsModifiers - m_PilotTalentModifier;
            m_PilotTalentModifier = default(StatusSet);
            SetTalentModifiers(statusToSet);
        }

        public void AddPilotModifier(TalentInfo t)
        {
            var statusToSet = m_CurrentTalentsModifiers - m_PilotTalentModifier;
            m_PilotTalentModifier = t.m_Data.m_Modifiers;
            SetTalentModifiers(statusToSet);
        }

        internal void AquireTalent(int id)
        {
            TalentInfo t = m_TalentsSet[id];
            int level = t.m_Data.m_LevelRequired;
            for (int i = 0; i < m_TalentsSet.Count; i++)
            {
                // Every talent at the picked talent's level, the picked one included, stops being
                // available, which allows one pick per level.
                if (m_TalentsSet[i].m_Data.m_LevelRequired == level)
                {
                    m_TalentsSet[i].m_Available = false;
                }
            }
            t.m_Aquired = true;
            // Picking a talent writes the save slot and then all save data immediately.
            GameManager.Instance.m_SaveManager.SaveSlotData();
            GameManager.Instance.m_SaveManager.SaveAll();
        }

        internal void LevelUp()
        {
            if (m_CurrentLevel < 3)
            {
                // Level is capped at 3. Only talents requiring exactly the new level become
                // available.
                m_CurrentLevel = Mathf.Clamp(m_CurrentLevel + 1, 1, 3);

                for (int i = 0; i < m_TalentsSet.Count; i++)
                {
                    if (m_TalentsSet[i].m_Data.m_LevelRequired == m_CurrentLevel)
                    {
                        m_TalentsSet[i].m_Available = m_TalentsSet[i].m_Data.m_LevelRequired <= m_CurrentLevel;
                    }
                }
            }
        }

        internal bool HasLevelUp()
        {
            bool hasLevelUp = false;
            for (int i = 0; i < m_TalentsSet.Count; i++)
            {
                if (m_TalentsSet[i].m_Available)
                {
                    // Drops stale available flags on talents above the current level. It returns
                    // true if any available talent remains, meaning a pick is pending.
                    if (m_TalentsSet[i].m_Data.m_LevelRequired > m_CurrentLevel)
                    {
                        m_TalentsSet[i].m_Available = false;
                    }
                    else
                    {
                        hasLevelUp = true;
                    }
                }
            }
            return hasLevelUp;
        }

        internal void CopyVariables(UnitInfo info)
        {
            // The talent list is a reference, so a clone shares it with its source; changes to
            // talent flags show on both.
            m_TalentsSet = info.m_TalentsSet;
            m_CurrentLevel = info.m_CurrentLevel;
            m_PreviousLevel = info.m_PreviousLevel;
            m_CurrentXp = info.m_CurrentXp;
            m_PreviousXp = info.m_PreviousXp;
            m_BaseStatusSort = info.m_BaseStatusSort;
            m_CurrentAttributeSet = info.m_CurrentAttributeSet;
            m_CurrentTileStatus = info.m_CurrentTileStatus;
            m_CurrentTalentsModifiers = info.m_CurrentTalentsModifiers;
        }

        internal UnitInfo Clone()
        {
            // Only the fields set by CopyVariables carry over; name, team, role, data and base and
            // level stats stay at their defaults in the clone.
            UnitInfo clonedInfo = new UnitInfo();
            clonedInfo.CopyVariables(this);
            return clonedInfo;
        }

        internal StatusSet GetCurrentStatusWithTalentModifiers()
        {
            var statusToSet = new StatusSet();
            int count = m_TalentsSet.Count;
            for (int i = 0; i < count; i++)
            {
                if (m_TalentsSet[i].m_Aquired)
                {
                    // Talents are asked for modifiers with no controller. As a side effect the
                    // result replaces the stored talent modifiers before CurrentStatus is read.
                    statusToSet += m_TalentsSet[i].m_Data.GetModifiers(null);
                }
            }
            SetTalentModifiers(statusToSet);
            return CurrentStatus;
        }

        internal void ClearAutoInfo()
        {
            if (IsAuto)
            {
                // Auto units are moved to the Sovereigns team as allies and lose their pilot.
                // Their data is then reloaded for the new team.
                m_Team = GameManager.Instance.TeamLayerManager.NameToLayer("Sovereigns");
                m_Alignment = Alignment.ALLY;
                m_PilotInfo = null;
               
                LoadData();
            }
        }
    }
}
