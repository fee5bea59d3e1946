/*
 * Keeps units the unit could either move onto or hit this turn. Score asks the path finder with
 * the unit's move and reach, then copies both selections into sets. DoFilter accepts an occupied
 * tile found in either set when its unit passes the filter, and orders accepted tiles with the
 * nearest by grid distance first. Both sets are dropped after scoring.
 */
using System.Collections.Generic;
using Revolution.Game.Map;
using Revolution.Game.Unit;

namespace Revolution.Game.AI
{
    public class IsReacheable : Consideration
    {
        private int m_MinDistance;
        private HashSet<TileController> m_CurrentMove;
        private HashSet<TileController> m_CurrentReach;
        
        public IsReacheable() { }
        
        public override float Score(Intelligence intelligence, ref TileController[] targets)
        {
            if (!intelligence.m_Unit.CanPerformActionWithNoCost)
                return 0;

            // Reset on each call; DoFilter compares against it to choose between inserting at the
            // front and appending.
            m_MinDistance = int.MaxValue;

            var currentTile = intelligence.m_Unit.m_Tile;
            var moveRange = (int) intelligence.m_Unit.m_UnitInfo.CurrentStatus.m_Move;
            var attackRange = (int) intelligence.m_Unit.m_UnitInfo.CurrentStatus.m_Reach;

			var pathFinder = intelligence.m_MapController.m_PathFinder;

			// If the search fails, both sets stay null, because they start null and each call
			// drops them afterwards, so no tile is kept.
			if (pathFinder.FindMoveAndReachNeighbours(currentTile, moveRange, attackRange))
            {
	            var moveSelection = pathFinder.GetCurrentMoveSelection();
	            if (moveSelection != null)
		            m_CurrentMove = new HashSet<TileController>(moveSelection);

	            var reachSelection = pathFinder.GetCurrentReachSelection();
	            if (reachSelection != null)
		            m_CurrentReach = new HashSet<TileController>(reachSelection);
            }

            var score = base.Score(intelligence, ref targets);
            
            // Cleared and nulled so a later call, or a failed search, never checks stale tiles.
            if (m_CurrentReach != null)
            {
	            m_CurrentReach.Clear();
	            m_CurrentReach = null;
            }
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
            var verifyReach = m_CurrentReach != null && m_CurrentReach.Contains(currentTile);

            // A tile qualifies if it is in either set, so being in reach alone is enough without a
            // move.
            if (verifyMove || verifyReach)
            {
                if (CheckIsInFilter(tileContent))
                {
                    var fromTile = intelligence.m_Unit.m_Tile;
                    var distance = intelligence.m_MapController.CalculateGridDistance(fromTile, currentTile);
                    // Example: distances 2, 4, 1 in visit order give 1, 2, 4; only the first is
                    // sure to be the nearest.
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
}
