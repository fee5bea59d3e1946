/*
 * TileData is an asset describing a kind of tile (move cost, localization key, stat modifiers and
 * sprite), and TileInfo is the runtime state built from it for one tile. TileInfo takes the move
 * cost and modifier set from the asset and tracks which units buff the tile, counting them by side
 * so that HaveModifier can answer for the side of the unit asking.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Revolution.Game.Unit;

namespace Revolution.Game.Map
{
    public class TileData : ScriptableObject
    {
        public int m_MoveCost;

        public string m_LocalizeKey;

        public StatusSet m_ModifierSet;

        public Sprite m_SpriteType;
    }

    [Serializable]
    public class TileInfo
    {
        internal int m_MoveCost;

        internal StatusSet m_ModifierSet;

        /// <summary>
        /// Not serialized, so it is not saved with the tile and starts unset.
        /// </summary>
        [NonSerialized]
        public StatusSet m_BuffModifier;

        //Number of units effecting the tile
        private List<UnitController> m_UnitsBuffing;
        /// <summary>
        /// These counters change only together with m_UnitsBuffing, which keeps a unit from being
        /// counted twice.
        /// </summary>
        private int m_AllyUnitsBuffing;
        private int m_EnemyUnitsBuffing;

        public TileData m_Data;

        public TileInfo (TileData initialTileData)
        {
            m_Data = initialTileData;
            m_MoveCost = initialTileData.m_MoveCost;
            m_ModifierSet = initialTileData.m_ModifierSet;
            m_UnitsBuffing = new List<UnitController>();
        }

        public bool HaveModifier(UnitController unit)
        {
            // Units that fail both checks get false here, while AddUnitBuffing counts any unit
            // that fails the ALLY check as an enemy.
            if (unit.IsAlly(Alignment.ALLY))
            {
                return m_AllyUnitsBuffing > 0;
            }
            else if (unit.IsAlly(Alignment.ENEMY))
            {
                return m_EnemyUnitsBuffing > 0;
            }

            return false;
        }

        public void AddUnitBuffing(UnitController unit)
        {
            if (m_UnitsBuffing.Contains(unit))
            {
                return;
            }

            m_UnitsBuffing.Add(unit);

            if (unit.IsAlly(Alignment.ALLY))
            {
                m_AllyUnitsBuffing++;
            }
            else
            {
                m_EnemyUnitsBuffing++;
            }
        }

        public void RemoveUnitBuffing(UnitController unit)
        {
            // Removing a unit that was never added changes nothing.
            if (m_UnitsBuffing.Contains(unit))
            {
                m_UnitsBuffing.Remove(unit);

                if (unit.IsAlly(Alignment.ALLY))
                {
                    m_AllyUnitsBuffing--;
                }
                else
                {
                    m_EnemyUnitsBuffing--;
                }
            }
        }
    }
}
