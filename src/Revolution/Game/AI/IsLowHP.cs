/*
 * Scores by hit-point ratio. With m_VerifySelf set, it returns the unit's own current HP over its
 * maximum HP. Otherwise it keeps filtered units with the weakest first and returns the lowest
 * ratio among them.
 */
using Revolution.Game.Map;
using Revolution.Game.Unit;

namespace Revolution.Game.AI
{
	public class IsLowHP : Consideration
	{
		public bool m_VerifySelf;

		private float minHPTreshold = float.MaxValue;

		public IsLowHP() { }

		public override float Score(Intelligence intelligence, ref TileController[] targets)
		{
			minHPTreshold = float.MaxValue;
			if (m_VerifySelf)
			{
				var unit = intelligence.m_Unit.m_UnitInfo;
				var ratio = (float)unit.m_CurrentAttributeSet.m_HpCurrent / unit.m_CurrentAttributeSet.m_HpMax;
				// Example: 30 of 120 HP gives 0.25. Ratios under 0.00001 are returned as zero.
				return ratio < 0.00001f ? 0 : ratio;
			}
            
			base.Score(intelligence, ref targets);
			// If no unit passed the filter, the start value float.MaxValue is returned unchanged.
			return minHPTreshold < 0.00001f ? 0 : minHPTreshold;
		}

		protected override void DoFilter(Intelligence intelligence, TileController currentTile)
		{
			var unit = currentTile.m_UnitInTile;
			if (unit == null)
				return;

			var hpRatio = (float) unit.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent / unit.m_UnitInfo.m_CurrentAttributeSet.m_HpMax;
			// The minimum is tracked over the units the filter keeps, so the weakest target comes
			// first and gives the score.
			if (hpRatio < minHPTreshold && CheckIsInFilter(unit))
			{
				minHPTreshold = hpRatio;
				
				m_FilteredUnits.Insert(0, currentTile);
			}
			else
			{
				if (CheckIsInFilter(unit))
					m_FilteredUnits.Add(currentTile);
			}
		}
	}
}
