/*
 * Gives an enemy spawn point default spawn data when it is enabled. Any missing team, role or auto
 * type name is filled from the team and role layer tables that GameManager provides, and these are
 * fetched first if not yet held. Team and role take the name of layer 0, and the auto type takes
 * the role table's layer 11.
 */
using UnityEngine;

namespace Revolution.Game.Map
{
    public class EnemySpawnController : TileSpawnController
    {
        private GameLayers.GameLayer m_RoleLayerManager;
        private GameLayers.GameLayer m_TeamLayers;
        public EnemySpawnData m_Data;

        private void OnEnable()
        {
            if (m_RoleLayerManager == null || m_TeamLayers == null)
            {
                LoadLayers();
            }
            if (m_Data == null)
            {
                m_Data = new EnemySpawnData();
            }
            if (m_Data.Team == null)
            {
                m_Data.Team = m_TeamLayers.LayerToName(0);
            }
            if (m_Data.Role == null)
            {
                m_Data.Role = m_RoleLayerManager.LayerToName(0);
            }
            if (m_Data.AutoType == null)
            {
                m_Data.AutoType = m_RoleLayerManager.LayerToName(11);
            }

        }

        private void LoadLayers()
        {
            m_RoleLayerManager = GameManager.Instance.RoleLayerManager;
            m_TeamLayers = GameManager.Instance.TeamLayerManager;
        }
    }
}
