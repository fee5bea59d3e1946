/*
 * Move choice that approaches a target. After EvaluateScore stores the intelligence and target,
 * Target gathers the tiles in move range and asks the path finder for a path to the target. It
 * returns the free path tile nearest the end of the path that is also in move range. If none is
 * found, it repeats the path search with the last flag false and tries once more.
 */
using Revolution.Game.GameActions;
using Revolution.Game.Map;
using System;
using System.Collections.Generic;

namespace Revolution.Game.AI
{
	public class MoveNearDecision : DecisionMaker
	{
		private Intelligence m_Intelligence;
		/// <summary>
		/// Reused across calls; Move clears it first so tiles from an earlier call never count.
		/// </summary>
		private HashSet<TileController> m_MoveHashSet = new HashSet<TileController>();

		public MoveNearDecision() { }

		public override TileController Target
		{
			get
			{
				var moveRange = (int) m_Intelligence.m_Unit.m_UnitInfo.CurrentStatus.m_Move;
				var attackRange = 0;

				var mapController = m_Intelligence.m_MapController;
				var pathFinder = mapController.m_PathFinder;
				if (pathFinder.FindMoveAndReachNeighbours(m_Intelligence.m_Unit.m_Tile, moveRange, attackRange))
				{
					// First we get all tiles that are valid to move
					var moveSelection = pathFinder.GetCurrentMoveSelection();

					// Since the AutomaticPath will return the closest movable tile path, we pick just from the path and nothing out of range.
					if (pathFinder.FindValidPathToMove(m_Intelligence.m_Unit.m_Tile, m_Target, true, true))
					{
						var move = Move(pathFinder, moveSelection);
						// The second search happens only when the first search succeeded but
						// yielded no tile; a failed first search returns null at once.
						if (move == null)
						{
							if (pathFinder.FindValidPathToMove(m_Intelligence.m_Unit.m_Tile, m_Target, true, false))
							{
								UnityEngine.Debug.LogFormat("Can't move because path is all accopied - {0}", m_Intelligence.m_Unit.m_UnitInfo.m_FullName);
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

			m_MoveHashSet.Clear();
			m_MoveHashSet.UnionWith(moveList);
			// With one move tile or none, Move returns null without scanning the path.
			if (m_MoveHashSet.Count > 1)
			{
				// Get last tile available to move (the nearest near to target)
				for (var index = currentPath.Count - 1; index >= 0; index--)
				{
					var pathTile = currentPath[index];
					if (pathTile.HasUnit)
						continue;
					if (m_MoveHashSet.Contains(pathTile))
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
