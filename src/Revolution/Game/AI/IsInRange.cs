/*
 * Keeps units the unit can hit from where it stands. Score asks the path finder with a move range
 * of zero and the unit's reach, and stores the reach tiles in a set. DoFilter keeps occupied tiles
 * that are in that set and pass the filter, nearest first.
 */
using System.Collections.Generic;
using Revolution.Game.Map;
using Revolution.Game.Unit;

namespace Revolution.Game.AI
{
	public class IsInRange : Consideration
	{
		private MapController m_MapController;
		private HashSet<TileController> m_CurrentRange;
		private int m_MinDistance;

		public IsInRange() { }

		public override float Score(Intelligence intelligence, ref TileController[] targets)
		{
			if (!intelligence.m_Unit.CanPerformActionWithCost)
				return 0f;

			// Cached here because DoFilter reads it, so DoFilter depends on Score having run
			// first.
			m_MapController = intelligence.m_MapController;
			m_MinDistance = int.MaxValue;

			// A move range of zero means reach is measured from the current tile only.
			var moveRange = 0;
			var attackRange = (int) intelligence.m_Unit.m_UnitInfo.CurrentStatus.m_Reach;

			var unitController = intelligence.m_Unit;

			m_CurrentRange = null;
			if (m_MapController.m_PathFinder.FindMoveAndReachNeighbours(unitController.m_Tile, moveRange, attackRange))
			{
				var reachSelection = m_MapController.m_PathFinder.GetCurrentReachSelection();
				if (reachSelection != null)
					m_CurrentRange = new HashSet<TileController>(reachSelection);
			}

			var score = base.Score(intelligence, ref targets);
			
			if(m_CurrentRange != null)
				m_CurrentRange.Clear();

			return score;
		}

		protected override void DoFilter(Intelligence intelligence, TileController current)
		{
			if (current.m_UnitInTile == null)
				return;
			
			var verifyReach = m_CurrentRange != null && m_CurrentRange.Contains(current);

			if (verifyReach && CheckIsInFilter(current.m_UnitInTile))
			{
				var distance = m_MapController.CalculateGridDistance(intelligence.m_Unit.m_Tile, current);
				// A new minimum goes to the front and all others are appended; for example,
				// distances 2, 1, 1 give the order 1, 2, 1.
				if (distance < m_MinDistance)
				{
					m_MinDistance = distance;
					m_FilteredUnits.Insert(0, current);
				}
				else
				{
					m_FilteredUnits.Add(current);
				}
			}
		}
	}
}
