/*
 * Holds spawn rules, each tied to an inclusive CP range, and answers which rule and level apply to
 * a CP value and which team a spawned role joins. The single asset is loaded from Resources on
 * first use by GetInstance and cached in a static field.
 */
using Revolution.Utils;
using UnityEngine;
using System;

namespace Revolution.Game.Map
{
    [Serializable]
    public class SpawnRule
    {
        /// <summary>
        /// Both ends of the range are inclusive; when ranges overlap, the earlier rule in m_Rules
        /// wins every lookup below.
        /// </summary>
        public float m_MinCP;
        public float m_MaxCP;
        public EnemySpawnData[] m_UnitConfig;
    }

    [Serializable]
    public class UnitSpawnRule
    {
        [MapSpawnFactionProperty(false)]
        public string m_Team;

        [MapSpawnUnitProperty(0, 16, false)]
        public string m_Role;

        [MapSpawnUnitProperty(EnemySpawnData.AUTO_START_INDEX, 15, false)]
        public string m_AutoType;

        public bool m_IsRandomRole;

        [Range(1, 3)]
        public int m_Level;

        public string GetRandomRole()
        {
            // m_Role may list several roles separated by Constants.SPACE_CHAR. Random.Range with
            // int bounds excludes the upper bound, so each entry is equally likely; for example,
            // three entries give index 0, 1 or 2.
            string[] roleSplit = m_Role.Split(Constants.SPACE_CHAR);

            int index = UnityEngine.Random.Range(0, roleSplit.Length);

            return roleSplit[index];
        }
    }

    public class RetakeSpawnRules : ScriptableObject
    {
        [SerializeField]
        private SpawnRule[] m_Rules;
        private static RetakeSpawnRules m_Instance;

        [SerializeField]
        [Range(0.1f, 1f)]
        private float m_MercenariesProbability = 0.3f;

        private readonly string m_PilotDeniedRule = "Pilot";

        private string[] m_TeamsToSort = { "Mercenaries", "Republic" };


        private bool IsDeniedUnit(string role, ref string correctTeam)
        {
            // Only the exact, case-sensitive role Pilot is restricted, and it is always given the
            // second team.
            if (role.Equals(m_PilotDeniedRule, StringComparison.Ordinal))
            {
                correctTeam = m_TeamsToSort[1];
                return true;
            }

            return false;
        }

        public string SortTeam(string role)
        {
            // The draw happens before the role check, so a random value is used up even for a
            // Pilot. Example with probability 0.3: a draw of 0.25 gives Mercenaries, and 0.5 gives
            // Republic.
            float randomValue = UnityEngine.Random.Range(0, 1f);
            string team = string.Empty;
            if (IsDeniedUnit(role, ref team))
            {
                return team;
            }
            else
            {
                if (randomValue <= m_MercenariesProbability)
                    return m_TeamsToSort[0];
                else
                    return m_TeamsToSort[1];
            }
        }

        public int GetRetakeLevel(float currentCP)
        {
            for (int i = 0; i < m_Rules.Length; ++i)
            {
                SpawnRule rule = m_Rules[i];
                if (rule.m_MinCP <= currentCP && currentCP <= rule.m_MaxCP)
                {
                   
                    // Two consecutive rules share a level: indices 0 and 1 give 1, 2 and 3 give 2,
                    // and 4 and 5 give 3.
                    return Mathf.CeilToInt((i + 1) / 2f);
                }
            }

            Debug.LogError("Current CP is out of bounds");

            // 0 signals that no rule range contains the CP.
            return 0;
        }

        public SpawnRule GetRule(bool isBaseOnCurrentCP, float currentCP)
        {
            for (int i = 0; i < m_Rules.Length; ++i)
            {
                SpawnRule rule = m_Rules[i];
                if (rule.m_MinCP <= currentCP && currentCP <= rule.m_MaxCP)
                {
                    if (isBaseOnCurrentCP)
                    {
                        return rule;
                    }
                   
                    // Otherwise the rule before the matching one is returned, and the first rule
                    // stands in for itself.
                    int index = i - 1;

                    if(index < 0)
                    {
                        index = 0;
                    }
                    else if(index >= m_Rules.Length)
                    {
                        index = m_Rules.Length - 1;
                    }

                    rule = m_Rules[index];
                    return rule;
                }
            }

            // null when no range contains the CP.
            return null;
        }

        public static RetakeSpawnRules GetInstance()
        {
            // Unity's object check also treats a destroyed cached asset as missing, so it is
            // loaded again.
            if (!m_Instance)
            {
                m_Instance = Resources.Load<RetakeSpawnRules>("RetakeRules/Revolution_Retake_Spawn_Rules");
            }

            if (!m_Instance)
            {
                Debug.LogError("Please, create a asset of the RetakeSpawnRules");
            }

            return m_Instance;
        }
    };
}
