/*
 * Per-unit AI controller. It caches its unit on Awake and the map on Start, then derives
 * half-extents from a combat area clamped to the map size. GetHigestDecision scores every
 * configured decision against a target tile array and returns the best one. GetTilesInCombatRange
 * gathers the existing map tiles in a box around the unit.
 */
using System;
using System.Collections.Generic;
using Revolution.Game.Map;
using Revolution.Game.Unit;
using UnityEngine;

namespace Revolution.Game.AI
{
	[RequireComponent(typeof(UnitController))]
	public class Intelligence : MonoBehaviour
	{
		public DecisionMaker[] m_Decisions;

		internal MapController m_MapController;
		internal UnitController m_Unit;

		[Range(1, 20)]
		[SerializeField] private int m_CombatAreaX = 5;
		[Range(1, 20)]
		[SerializeField] private int m_CombatAreaY = 4;

		public int m_CombatRangeX;
		public int m_CombatRangeY;
		
		private void Awake()
		{
			m_Unit = GetComponent<UnitController>();
		}

		private void Start()
		{
			m_MapController = FindObjectOfType<MapController>();

			// Clamping reads the map size, so it must come after the FindObjectOfType call.
			ClampCombatArea();
			// The division is done in integers before rounding: an area of 5 gives a range of 2,
			// and an area of 4 also gives 2.
			m_CombatRangeX = Mathf.RoundToInt(m_CombatAreaX / 2);
			m_CombatRangeY = Mathf.RoundToInt(m_CombatAreaY / 2);
		}

		private void ClampCombatArea()
		{
			m_CombatAreaX = Mathf.Clamp(m_CombatAreaX, 1, m_MapController.m_Width);
			m_CombatAreaY = Mathf.Clamp(m_CombatAreaY, 1, m_MapController.m_Height);
		}

		public DecisionMaker GetHigestDecision(TileController[] targets, bool debug)
		{
			// Starting at float.MinValue lets any non-zero score win, including negative ones. On
			// ties the earlier decision stays, because the test is strict.
			var maxScore = float.MinValue;
			DecisionMaker selectedDecision = null;
			for (var i = 0; i < m_Decisions.Length; i++)
			{
				var decision = m_Decisions[i];
				if (decision == null)
					AIDebug.Debug(string.Format("DecisionMaker = null"));
				else
				{
					if (debug)
					{
						AIDebug.Debug(string.Format(""));
						AIDebug.Debug(string.Format("DecisionMaker = {0} ", decision.name));
					}

					var score = decision.EvaluateScore(this, targets, debug);
					// A zero means the decision was vetoed or is not possible, so it is never
					// chosen. If every decision scores zero, the result is null.
					if (score == 0)
						continue;
					if (score > maxScore)
					{
						selectedDecision = decision;
						maxScore = score;
					}
				}
			}

			return selectedDecision;
		}

		internal List<TileController> GetTilesInCombatRange()
	    {
		    // Example: a unit at (10,10) with area 5 by 4 gets ranges 2 and 2, so x runs from 8 to
		    // 13 and y from 8 to 12, both bounds inclusive.
		    var x = m_Unit.m_Tile.Position.x - m_CombatRangeX;
		    var minY = (m_Unit.m_Tile.Position.y) - m_CombatRangeY;
		    var maxX = x + m_CombatAreaX;
		    var maxY = minY + m_CombatAreaY;

		    List<TileController> returnTiles = new List<TileController>();
		    for (; x <= maxX; x++)
		    {
			    for (var y = minY; y <= maxY; y++)
			    {
				    var key = new IntVector2(x, y);
				    TileController value;
				    // Coordinates outside the map are skipped, so units near an edge get fewer
				    // tiles.
				    if (m_MapController.TryGetTile(ref key, out value))
				    {
					    returnTiles.Add(value);
				    }
			    }
		    }

		    return returnTiles;
	    }
	}
}
