/*
 * Move choice that keeps the target at the edge of reach. Target looks only at tiles within reach
 * of the current tile and pulls the free ones farthest from the target toward the front. It then
 * returns the first tile in that order that the map reports as reachable. EvaluateScore must run
 * first to set the intelligence and the target.
 */
using System.Collections.Generic;
using Revolution.Game.GameActions;
using Revolution.Game.Map;
using System;

namespace Revolution.Game.AI
{
	public class MoveFarRangeDecision : DecisionMaker
	{
		private Intelligence m_Intelligence;

		public MoveFarRangeDecision() { }

		public override TileController Target
		{
			get
			{
				var moveRange = 0;
				var attackRange = (int) m_Intelligence.m_Unit.m_UnitInfo.CurrentStatus.m_Reach;

				var mapController = m_Intelligence.m_MapController;
				var pathFinder = mapController.m_PathFinder;
				var currentTile = m_Intelligence.m_Unit.m_Tile;
				if (pathFinder.FindMoveAndReachNeighbours(currentTile, moveRange, attackRange))
				{
					var maxDistance = int.MinValue;
					// First we get all tiles that are within reach
					var reachSelection = pathFinder.GetCurrentReachSelection();
					for (var i = 0; i < reachSelection.Count; i++)
					{
						var item = reachSelection[i];
						if (item.HasUnit)
							continue;

						// Consideraton should already have defined the best target.
						var distance = mapController.CalculateGridDistance(m_Target, item);
						// Each new maximum moves to the front. For example, free tiles at
						// distances 1, 3, 2, 4 with reach 4 end up ordered 4, 3, 1, 2. Moving a
						// tile ahead of the index shifts only tiles already visited, so no tile is
						// skipped.
						if (distance > maxDistance && distance <= attackRange)
						{
							maxDistance = distance;
							reachSelection.Remove(item);
							reachSelection.Insert(0, item);
						}
					}

					// Returns the first tile in the new order that the map reports reachable from
					// the unit's tile, or null if there is none.
					for (int i = 0; i < reachSelection.Count; i++)
					{
						var item = reachSelection[i];
						if (mapController.IsReachable(currentTile, item))
						{
							return item;
						}
					}
				}
	           
				return null;
			}
		}
		
		public override float EvaluateScore(Intelligence intelligence, TileController[] possibleTargets, bool debug)
		{
			m_Intelligence = intelligence;
			if (!intelligence.m_Unit.CanPerformActionWithNoCost)
				return 0f;
			return base.EvaluateScore(intelligence, possibleTargets, debug);
		}

		/// <summary>
		/// Always true, so a move step is requested no matter which considerations were present.
		/// </summary>
		public override bool NeedsToMove
		{
			get { return true; }
		}

		public override Type GetDecisionType()
		{
			return typeof(MoveAction);
		}
	}
}
