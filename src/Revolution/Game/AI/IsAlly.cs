/*
 * Consideration that keeps target tiles whose unit is allied with the deciding unit's alignment
 * and passes the role filter. When m_IncludeSelf is false, the tile holding the deciding unit is
 * dropped before the ally test.
 */
using Revolution.Game.Map;
using Revolution.Game.Unit;
using UnityEngine;

namespace Revolution.Game.AI
{
    public class IsAlly : Consideration
    {
        public bool m_IncludeSelf;
        
        protected override void DoFilter(Intelligence intelligence, TileController current)
        {     
            if (!m_IncludeSelf && current.m_UnitInTile != null && current.m_UnitInTile == intelligence.m_Unit)
            {
                return;
            }
                
            var target = current.m_UnitInTile;
            if (target != null && intelligence.m_Unit != current && intelligence.m_Unit.IsAlly(target.m_UnitInfo.m_Alignment) && CheckIsInFilter(target))
            {
                m_FilteredUnits.Add(current);
            }
        }
    }
}
