using System.Collections.Generic;
using UnityEngine;
using Revolution.Game.Unit;
using System;

namespace Revolution.Game.Map
{
    /// <summary>
    /// Spawning Enemies and Units
    /// </summary>
    public class MapSpawnController : MonoBehaviour
    {
        public const string STORY_ENEMIES_PARENT = "Story Enemies";
        public const string RETAKE_ENEMIES_PARENT = "Retake Enemies";
        public const string DEPLOY_PARENT = "Deploy";

        /// <summary>
        /// Both GetEnemies paths hand out arrays and objects owned by this asset, so retake edits
        /// change the asset's entries.
        /// </summary>
        public MapSpawnData m_Asset;

        List<TowerRendererID> m_TowerList = new List<TowerRendererID>();
        bool m_IsRetakeLoaded;//flag for load retake one time
        List<EnemySpawnData> m_RetakeEnemies = new List<EnemySpawnData>();//enemies for retake (1 time)

        /// <summary>
        /// Init
        /// </summary>
        internal void Init()
        {
            //Push Towers
            m_TowerList.AddRange(FindObjectsOfType<TowerRendererID>());
            for (int i = 0; i < m_TowerList.Count; i++)
            {
                m_TowerList[i].Setup();
            }

            //reset
            m_RetakeEnemies.Clear();
        }

        /// <summary>
        /// Get a tower renderer (and remove from list)
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        internal Renderer GetTower(UnitController unit)
        {
            int unitX = (int)unit.transform.position.x;
            int unitZ = (int)unit.transform.position.z;
            for (int i = 0; i < m_TowerList.Count; i++)
            {
                if (m_TowerList[i].PositionX == unitX && m_TowerList[i].PositionZ == unitZ)
                {
                    Renderer result = m_TowerList[i].m_Renderer;
                    m_TowerList.RemoveAt(i);
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Get Enemies (true, if current CP)
        /// </summary>
        /// <returns></returns>
        public EnemySpawnData[] GetEnemies(bool isBasedOnCurrentCP, float currentCP = 0, bool retake = false)
        {
            if (retake)
            {
                if (!m_IsRetakeLoaded)
                {
                    SpawnRule rule = RetakeSpawnRules.GetInstance().GetRule(isBasedOnCurrentCP, currentCP);
                    EnemySpawnData[] enemies = m_Asset.m_RetakeEnemies;
                    //shuffle
                    ShuffleEnemies(enemies);//shuffle base Array
                    // With no rule or no unit config, the flag stays false and an empty array is
                    // returned, so the next call tries again.
                    if (rule != null && rule.m_UnitConfig != null)
                    {
                        //config values
                        for (int i = 0; i < rule.m_UnitConfig.Length; i++)
                        {
                            //config data
                            EnemySpawnData configUnitData = rule.m_UnitConfig[i];
                            //instance data
                            EnemySpawnData unitData = enemies[i];
                            unitData.m_Level = configUnitData.m_Level;
                            //set bits
                            unitData.AutoType = configUnitData.AutoType;
                            unitData.Role = configUnitData.Role;
                            if (unitData.m_SelectRandomTeamToRetake)
                            {
                                //sort a team
                                string sortedTeam = RetakeSpawnRules.GetInstance().SortTeam(unitData.Role);
                                //set team
                                unitData.Team = sortedTeam == null ? configUnitData.Team : sortedTeam;
                            }
                            //add to return
                            m_RetakeEnemies.Add(unitData);
                        }

                        m_IsRetakeLoaded = true;
                    }
                }

                return m_RetakeEnemies.ToArray();
            }

            return m_Asset.m_Enemies;
        }

        /// <summary>
        /// Shuffle
        /// </summary>
        /// <param name="array"></param>
        void ShuffleEnemies(EnemySpawnData[] array)
        {
            for (int i = 0; i < array.Length; i++)
            {
                //get random index
                int randomIndex = UnityEngine.Random.Range(i, array.Length);
                //get random element
                EnemySpawnData enemy = array[randomIndex];
                //replace first element as random element
                array[randomIndex] = array[i];
                //switch first element as compared to random element
                array[i] = enemy;
            }
        }

        /// <summary>
        /// Get (Enemy)Deploy position
        /// </summary>
        /// <returns></returns>
        public Vector2 GetDeployPosition()
        {
            return m_Asset.m_Deploy.m_Position;
        }
    }

}
