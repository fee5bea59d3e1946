/*
 * Gives a move bonus on rough terrain equal to the tile's move cost minus one; a tile costing 3
 * yields +2 move, and a cost of 1 or less yields nothing.
 */
using Revolution.Game.Unit;
using UnityEngine;

namespace Revolution.Game.GameTalents {
	public class AdaptadoTalent : TalentData {
		internal override StatusSet GetModifiers(UnitController unitController) {
			if (unitController && unitController.m_Tile && unitController.m_Tile.m_TileInfo.m_MoveCost > 1) {
                // Writes into the shared m_Modifiers before returning it, so its m_Move holds the
                // last computed value.
                m_Modifiers.m_Move = unitController.m_Tile.m_TileInfo.m_MoveCost - 1;
				return m_Modifiers;
			}
            return default (StatusSet);
		}
	}
}
