/*
 * Consideration that keeps occupied target tiles lying in the deciding unit's combat range. Score
 * defers to the base, so it narrows targets to those tiles and returns 1 when at least one
 * remains.
 */
using Revolution.Game.Map;
using UnityEngine;
using System.Collections.Generic;
using Revolution.Game.Unit;

namespace Revolution.Game.AI
{
    public class IsCombat : Consideration
    {   
        public override float Score(Intelligence intelligence, ref TileController[] targets)
        {
            return base.Score(intelligence, ref targets);
        }

        protected override void DoFilter(Intelligence intelligence, TileController current)
        {
            if (current == null)
            {
                return;
            }
            if (current.m_UnitInTile == null)
            {
                return;
            }

            // The range list is requested again for every occupied target tile.
            List<TileController> tilesInRange = intelligence.GetTilesInCombatRange();

            if (tilesInRange.Contains(current))
            {
                m_FilteredUnits.Add(current);
            }
        }
    }
}
