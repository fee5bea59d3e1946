/*
 * Move choice that steps away from a target. EvaluateScore stores the intelligence, and the base
 * class sets the chosen target. On each read, Target then recomputes the free tile within move
 * range that is farthest from that target. Target must only be read after EvaluateScore has run.
 */
using Revolution.Game.GameActions;
using Revolution.Game.Map;
using System;

namespace Revolution.Game.AI
{
	public class MoveFarDecision : DecisionMaker
	{
		private Intelligence m_Intelligence;

		public MoveFarDecision() { }

		public override TileController Target
		{
			get
			{
				var moveRange = (int) m_Intelligence.m_Unit.m_UnitInfo.CurrentStatus.m_Move;
				var attackRange = 0;

				var mapController = m_Intelligence.m_MapController;
				var pathFinder = mapController.m_PathFinder;
				// A reach of zero means only move tiles are gathered.
				if (pathFinder.FindMoveAndReachNeighbours(m_Intelligence.m_Unit.m_Tile, moveRange, attackRange))
				{
					var maxDistance = int.MinValue;
					TileController returnTile = null;
					// First we get all tiles that are valid to move
					var moveSelection = pathFinder.GetCurrentMoveSelection();
					for (var i = 0; i < moveSelection.Count; i++)
					{
						var item = moveSelection[i];
						if (item.HasUnit)
							continue;

						// Consideraton should already have defined the best target.
						var distance = mapController.CalculateGridDistance(m_Target, item);
						// The strict comparison keeps the first of equally far tiles. Null is
						// returned if every move tile is occupied.
						if (distance > maxDistance)
						{
							maxDistance = distance;
							returnTile = item;
						}
					}

					return returnTile;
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

		public override Type GetDecisionType()
		{
			return typeof(MoveAction);
		}
	}
}
