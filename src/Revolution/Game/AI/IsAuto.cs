/*
 * Consideration that keeps target tiles holding an auto unit that passes the role filter and whose
 * empty and broken states match the configured flags. When m_IncludeSelf is false, the deciding
 * unit itself is skipped.
 */
using Revolution.Game.Map;
using Revolution.Game.Unit;
using UnityEngine;

namespace Revolution.Game.AI
{
    public class IsAuto : Consideration
    {
        public bool m_IncludeSelf;
        public bool m_IsEmpty;
        public bool m_IsBroken;
        
        protected override void DoFilter(Intelligence intelligence, TileController currentTile)
        {
            var target = currentTile.m_UnitInTile;
            if (target == null) {return;}

            if (!m_IncludeSelf && target == intelligence.m_Unit) {return;}
            
            if (CheckIsInFilter(target))
            {
                if (target.IsAuto)
                {
                    AutoController auto = target as AutoController;
                    
                    // Both flags must match exactly. With m_IsEmpty true and m_IsBroken false,
                    // only unoccupied autos that are not broken pass.
                    if (auto != null && m_IsEmpty == !auto.IsOccupied && m_IsBroken == auto.IsBroken)
                    {
                        m_FilteredUnits.Add(currentTile);
                    }
                }
            }
        }
    }
}
