/*
 * Consideration that keeps target tiles holding a unit hostile to the deciding unit and passing
 * the role filter. Non-auto enemies always pass; auto enemies go through an extra occupancy check.
 */
using Revolution.Game.Map;
using Revolution.Game.Unit;
using UnityEngine;

namespace Revolution.Game.AI
{
    public class IsEnemy : Consideration
    {   
        /// <summary>
        /// When true, only unoccupied enemy autos are kept; when false, only occupied ones. With
        /// false, a crewed enemy auto is kept and an empty one is dropped.
        /// </summary>
        [SerializeField] private bool m_VerifyEmptyAuto;
        
        protected override void DoFilter(Intelligence intelligence, TileController currentTile)
        {   
            var target = currentTile.m_UnitInTile;
            if (target == null) {return;}

            if (intelligence.m_Unit.IsEnemy(target.m_UnitInfo.m_Alignment) && CheckIsInFilter(target))
            {
                if (target.IsAuto)
                {
                    AutoController auto = target as AutoController;
                    
                    if (auto != null && m_VerifyEmptyAuto == !auto.IsOccupied)
                    {
                        m_FilteredUnits.Add(currentTile);
                    }
                }
                
                else
                {
                    m_FilteredUnits.Add(currentTile);
                }
            }
        }
    }
}
