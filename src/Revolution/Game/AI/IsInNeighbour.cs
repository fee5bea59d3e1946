/*
 * Keeps tiles that hold a unit exactly one grid step from the unit, when that unit passes the base
 * filter, in the order the tiles are visited.
 */
using Revolution.Game.Map;
using Revolution.Game.Unit;

namespace Revolution.Game.AI
{
	public class IsInNeighbour : Consideration
	{
		public IsInNeighbour() { }

		protected override void DoFilter(Intelligence intelligence, TileController current)
		{
			if (current.m_UnitInTile == null)
				return;

			var gridDistance = intelligence.m_MapController.CalculateGridDistance(intelligence.m_Unit.m_Tile, current);
			if (gridDistance == 1 && CheckIsInFilter(current.m_UnitInTile))
			{
				m_FilteredUnits.Add(current);
			}
		}
	}
}
