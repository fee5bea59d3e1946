/*
 * Asset holding a map's deploy point, its regular enemy list and its retake enemy list.
 * ResetRandomSetupFlags, marked with ExposeMethodInInspector, clears every entry's random-pick
 * latches in both lists, skipping any null array, so the next play session picks roles and auto
 * types anew.
 */
using System;
using UnityEngine;
using Revolution.Game.Unit;

namespace Revolution.Game.Map
{
    public class MapSpawnData : ScriptableObject
    {
        public DeploySpawnData m_Deploy;
        public EnemySpawnData[] m_Enemies;
        public EnemySpawnData[] m_RetakeEnemies;
        [Range(0.1f, 1f)]
        public float m_ProbalityOfSpawnInNeighbour = 0.6f;

        [ExposeMethodInInspector()]
        public void ResetRandomSetupFlags()
        {
            if (m_Enemies != null)
            {
                for (int i = 0, length = m_Enemies.Length; i < length; i++)
                {
                    m_Enemies[i].ResetRandomSetupFlags();
                }
            }
            if (m_RetakeEnemies != null)
            {
                for (int i = 0, length = m_RetakeEnemies.Length; i < length; i++)
                {
                    m_RetakeEnemies[i].ResetRandomSetupFlags();
                }
            }
        }
    }
}
