/*
 * Consideration that scores 1 when no allied unit stands on a target tile inside the deciding
 * unit's move-and-reach area. It scores 0 when one does, or when the pathfinder finds no area.
 * Score first stores the pathfinder's selection in m_CurrentMove and only then runs DoFilter,
 * which reads that selection. Unlike the base, it leaves the targets array unchanged.
 */
using System.Collections.Generic;
using Revolution.Game.Map;

namespace Revolution.Game.AI
{
    public class IsAlone : Consideration
    {
        private List<TileController> m_CurrentMove;
        
        public override float Score(Intelligence intelligence, ref TileController[] targets)
        {   
            TileController unitTile = intelligence.m_Unit.m_Tile;
            // The int casts truncate the stats to whole tiles; a move of 3.7 becomes 3.
            int move = (int) intelligence.m_Unit.m_UnitInfo.CurrentStatus.m_Move;
            int reach = (int) intelligence.m_Unit.m_UnitInfo.CurrentStatus.m_Reach;
            PathFinder map = intelligence.m_MapController.m_PathFinder;

            if (map.FindMoveAndReachNeighbours(unitTile, move, reach))
            {
                m_CurrentMove = map.GetCurrentMoveSelection();
            }
            else
            {
                return 0.0f;
            }

            m_FilteredUnits.Clear();
            for(int i = 0; i < targets.Length; ++i)
            {
                var current = targets[i];
                
                DoFilter(intelligence, current);
            }

            return m_FilteredUnits.Count == 0 ? 1.0f : 0.0f;
        }

        protected override void DoFilter(Intelligence intelligence, TileController current)
        {
            if (current == null || current.m_UnitInTile == null)
            {
                return;
            }
            
            // A tile counts only if its unit is allied and the tile lies in the move selection
            // computed at the start of Score.
            if (current.m_UnitInTile.IsAlly(intelligence.m_Unit.m_UnitInfo.m_Alignment) && m_CurrentMove.Contains(current))
            {
                m_FilteredUnits.Add(current);
            }
        }
    }
}
