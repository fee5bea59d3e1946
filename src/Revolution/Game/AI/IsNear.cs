/*
 * Keeps filtered units nearest first and scores the nearest distance as a share of the summed
 * distance to every unit-occupied tile it is given.
 */
using Revolution.Game.Map;
using Revolution.Game.Unit;

namespace Revolution.Game.AI
{
	public class IsNear : Consideration
	{
		private float totalDistance;
		private float minDistance = float.MaxValue;

		public IsNear() { }

		public override float Score(Intelligence intelligence, ref TileController[] targets)
		{
			// Both values are reset on each call because DoFilter accumulates into them.
			totalDistance = 0;
			minDistance = float.MaxValue;
			base.Score(intelligence, ref targets);
			if (totalDistance == 0f)
				return 0;
			// Nearest distance over total distance, e.g. distances 1, 2 and 5 give 1/8 = 0.125;
			// the minimum counts only filtered units, the total counts all.
			return minDistance / totalDistance;
		}

		protected override void DoFilter(Intelligence intelligence, TileController current)
		{
			if (current == null)
				return;

			if (current.m_UnitInTile == null)
				return;
            
			var distance = intelligence.m_MapController.CalculateGridDistance(intelligence.m_Unit.m_Tile, current);
			// A new minimum is inserted at the front and other filtered tiles are appended, so
			// only the first entry is sure to be the nearest.
			if (distance < minDistance && CheckIsInFilter(current.m_UnitInTile))
			{
				minDistance = distance;
				m_FilteredUnits.Insert(0, current);
			}
			else
			{
				if (CheckIsInFilter(current.m_UnitInTile))
					m_FilteredUnits.Add(current);
			}
            
			totalDistance += distance;
		}
	}
}
