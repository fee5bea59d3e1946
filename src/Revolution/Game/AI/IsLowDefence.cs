/*
 * Orders every occupied tile with the lowest defence first and scores the lowest defence as a
 * share of the total defence; no filter test is applied.
 */
using Revolution.Game.Map;
using Revolution.Game.Unit;

namespace Revolution.Game.AI
{
	public class IsLowDefence : Consideration
	{
		private float m_TotalDefence;
		private float m_MinDefence = float.MaxValue;

		public IsLowDefence() { }

		public override float Score(Intelligence intelligence, ref TileController[] targets)
		{
			m_MinDefence = float.MaxValue;
			m_TotalDefence = 0;
			base.Score(intelligence, ref targets);
			if (m_TotalDefence == 0f)
				return 0;
			// Example: defences 2, 3 and 5 give 2 / 10 = 0.2. A total of zero, as when there are
			// no units, returns zero.
			return m_MinDefence / m_TotalDefence;
		}

		protected override void DoFilter(Intelligence intelligence, TileController current)
		{
			if (current.HasUnit)
			{
				var unit = current.m_UnitInTile;
				var currentDefence = unit.m_UnitInfo.CurrentStatus.m_Defense;
				m_TotalDefence += currentDefence;

				if (currentDefence < m_MinDefence)
				{
					m_MinDefence = currentDefence;
					m_FilteredUnits.Insert(0, current);
				}
				else
				{
					m_FilteredUnits.Add(current);
				}
			}
		}
	}
}
