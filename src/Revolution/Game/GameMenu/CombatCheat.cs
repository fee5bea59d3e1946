using System.Collections.Generic;
using Revolution.Game.Map;
using UnityEngine;

namespace Revolution.Game.GameMenu
{
    /// <summary>
    /// Debug helper of a battle. The combat controller feeds it every tapped tile; it keeps them in
    /// the order they were tapped and writes each one to the log.
    /// </summary>
    public class CombatCheat
    {
        private CombatController m_CombatController;

        private List<TileController> m_SelectedTiles = new List<TileController>();

        /// <summary>
        /// Called once per battle, so the tiles of an earlier battle are dropped.
        /// </summary>
        public void Init(CombatController combatController)
        {
            m_CombatController = combatController;
            m_SelectedTiles.Clear();
        }

        public void TileSelected(TileController tile)
        {
            m_SelectedTiles.Add(tile);
            Debug.Log("[" + m_CombatController.name + "] Tile " + m_SelectedTiles.Count + " selected at " + tile.m_IntPosition);
        }
    }
}
