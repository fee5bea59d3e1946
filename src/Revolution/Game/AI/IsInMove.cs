/*
 * Keeps target tiles whose units the unit could move onto this turn. Score requires a no-cost
 * action, asks the path finder for the move tiles, and holds them in a set that DoFilter checks
 * while the base scoring runs. Kept tiles are ordered so the nearest by grid distance comes first.
 */
using System.Collections.Generic;
using Revolution.Game.Map;
using Revolution.Game.Unit;

namespace Revolution.Game.AI
{
	public class IsInMove : Consideration
	{
		private int m_MinDistance;
		private HashSet<TileController> m_CurrentMove;

		public IsInMove() { }

		public override float Score(Intelligence intelligence, ref TileController[] targets)
		{
			if (!intelligence.m_Unit.CanPerformActionWithNoCost)
				return 0;

			m_MinDistance = int.MaxValue;

			var currentTile = intelligence.m_Unit.m_Tile;
			var moveRange = (int) intelligence.m_Unit.m_UnitInfo.CurrentStatus.m_Move;
			var attackRange = (int) intelligence.m_Unit.m_UnitInfo.CurrentStatus.m_Reach;

			var pathFinder = intelligence.m_MapController.m_PathFinder;
			// Cleared before the search so that a failed or empty search leaves no set, and then
			// DoFilter keeps nothing.
			m_CurrentMove = null;
			if (pathFinder.FindMoveAndReachNeighbours(currentTile, moveRange, attackRange))
			{
				var moveSelection = pathFinder.GetCurrentMoveSelection();
				if (moveSelection != null)
					m_CurrentMove = new HashSet<TileController>(moveSelection);
			}

			var score = base.Score(intelligence, ref targets);
			// Dropped after scoring so a later call never checks a stale set.
			if (m_CurrentMove != null)
			{
				m_CurrentMove.Clear();
				m_CurrentMove = null;
			}

			return score;
		}

		protected override void DoFilter(Intelligence intelligence, TileController currentTile)
		{
			var tileContent = currentTile.m_UnitInTile;
			if (tileContent == null)
				return;
			
			var verifyMove = m_CurrentMove != null && m_CurrentMove.Contains(currentTile);

			if (verifyMove && CheckIsInFilter(tileContent))
			{
				var fromTile = intelligence.m_Unit.m_Tile;
				var distance = intelligence.m_MapController.CalculateGridDistance(fromTile, currentTile);
				// Example: distances 3, 1, 2 in visit order give the list 1, 3, 2; only the first
				// entry is sure to be the nearest.
				if (distance < m_MinDistance)
				{
					m_MinDistance = distance;
					m_FilteredUnits.Insert(0, currentTile);
				}
				else
				{
					m_FilteredUnits.Add(currentTile);
				}
			}
		}
	}
}
