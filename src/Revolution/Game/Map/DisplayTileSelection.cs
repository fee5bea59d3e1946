/*
 * Maps each DisplayType to the action class a tile will perform, and paints tiles with that type's
 * material from a chosen material set. MapController fills the material sets and calls DisplayTile
 * for highlights, or SetAction when only a tile's action must change.
 */
using Revolution.Game.GameActions;
using System;
using UnityEngine;

namespace Revolution.Game.Map
{
    [Serializable]
    public class DisplayTileSelection
    {
        internal MapDisplayMaterialsData[] m_MapDisplayMaterials;
        /// <summary>
        /// Indexed by the DisplayType value cast to byte and sized to the enum's member count.
        /// Types given no entry in the constructor stay null, so tiles shown with them get no
        /// action.
        /// </summary>
        private Type[] m_ActionTypes;

        public DisplayTileSelection()
        {
            m_ActionTypes = new Type[Enum.GetNames(typeof(DisplayType)).Length];
            m_ActionTypes[(byte)DisplayType.EnemyMove] = typeof(MoveAction);
            m_ActionTypes[(byte)DisplayType.Enemy] = typeof(AttackAction);
            m_ActionTypes[(byte)DisplayType.Reach] = typeof(MoveAction);
            m_ActionTypes[(byte)DisplayType.JoinAuto] = typeof(JoinInAction);
            m_ActionTypes[(byte)DisplayType.Move] = typeof(MoveAction);
            m_ActionTypes[(byte)DisplayType.Repair] = typeof(RepairAction);
            m_ActionTypes[(byte)DisplayType.Heal] = typeof(HealAction);
            m_ActionTypes[(byte)DisplayType.Eject] = typeof(EjectAction);
        }

        public void DisplayTile(TileController tile, DisplayType displayType)
        {
            // Material sets are picked by the tile's m_DefaultActNumber counting from 1, so a
            // value of 1 uses the first set. The lookup runs before the walkable check, so it must
            // be in range for every tile.
            MapDisplayMaterialsData mapData = m_MapDisplayMaterials[tile.m_DefaultActNumber -1];
            if (!tile.IsWalkable)
            {
                // A tile that can't be walked gets no action and keeps its current material.
                tile.m_CurrentAction = null;
                return;
            }
            tile.m_CurrentAction = m_ActionTypes[(byte)displayType];
            tile.SetMaterial(mapData.m_Materials[(byte)displayType]);
        }

        public void SetAction(TileController currentTile, DisplayType displayType)
        {
            // Changes only the action and leaves the material; MapController uses it to make a
            // Buff-painted tile act like a Move or Reach tile.
            currentTile.m_CurrentAction = m_ActionTypes[(byte)displayType];
        }
    }
}
