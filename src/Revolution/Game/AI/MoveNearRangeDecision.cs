/*
 * Works like MoveNearDecision, but the first search also passes the unit's reach, so the path
 * finder builds move and reach selections together. Only the move selection is then used to pick a
 * path tile. Target must be read after EvaluateScore has stored the intelligence and the target.
 */
using System.Collections.Generic;
using Revolution.Game.GameActions;
using Revolution.Game.Map;
using Debug = UnityEngine.Debug;
using System;

namespace Revolution.Game.AI
{
	public class MoveNearRangeDecision : DecisionMaker
	{
		private Intelligence m_Intelligence;
		/// <summary>
		/// Holds the move tiles for lookup during the backward path scan; it is cleared at the
		/// start of each Move call.
		/// </summary>
		private HashSet<TileController> m_MoveIntersection = new HashSet<TileController>();

		public MoveNearRangeDecision() { }

		public override TileController Target
		{
			get
			{
				var moveRange = (int) m_Intelligence.m_Unit.m_UnitInfo.CurrentStatus.m_Move;
				var attackRange = (int) m_Intelligence.m_Unit.m_UnitInfo.CurrentStatus.m_Reach;

				var mapController = m_Intelligence.m_MapController;
				var pathFinder = mapController.m_PathFinder;
				var currentTile = m_Intelligence.m_Unit.m_Tile;
				if (pathFinder.FindMoveAndReachNeighbours(currentTile, moveRange, attackRange))
				{
					// First we get all tiles that are valid to move
					var moveSelection = pathFinder.GetCurrentMoveSelection();

					// Since the AutomaticPath will return the closest movable tile path, we pick just from the path and nothing out of range.
					if (pathFinder.FindValidPathToMove(m_Intelligence.m_Unit.m_Tile, m_Target, true, true))
					{
						var move = Move(pathFinder, moveSelection);
						Debug.LogFormat("Can't move because path is all accopied - {0}", m_Intelligence.m_Unit.m_UnitInfo.m_FullName);
						// A null move triggers a second path search with the last flag false. If
						// that search fails too, null is returned.
						if (move == null)
						{
							if (pathFinder.FindValidPathToMove(m_Intelligence.m_Unit.m_Tile, m_Target, true, false))
							{
								return Move(pathFinder, moveSelection);
							}
						}
						else
						{
							return move;
						}
					}
				}

				return null;
			}
		}

		private TileController Move(PathFinder pathFinder, List<TileController> moveList)
		{
			var currentPath = pathFinder.GetCurrentPath();

			m_MoveIntersection.Clear();
			m_MoveIntersection.UnionWith(moveList);
			// With fewer than two move tiles, Move returns null without scanning.
			if (m_MoveIntersection.Count > 1)
			{
				// Get last tile available to move (the nearest near to target)
				for (var index = currentPath.Count - 1; index >= 0; index--)
				{
					var pathTile = currentPath[index];
					if (pathTile.HasUnit)
						continue;
					// Scanning from the end, the first free path tile in move range wins. For
					// example, in a five-tile path whose last two tiles are occupied, the third
					// tile is returned if it is in move range.
					if (m_MoveIntersection.Contains(pathTile))
					{
						return pathTile;
					}
				}
			}
			return null;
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
