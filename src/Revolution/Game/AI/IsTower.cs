/*
 * Keeps other units by tower type. With Reverse set, which is the default, it keeps units that are
 * not towers; otherwise it keeps only towers. The unit itself is always skipped, and kept tiles
 * stay in visit order.
 */
using Revolution.Game.Map;
using Revolution.Game.Unit;
using UnityEngine;

namespace Revolution.Game.AI
{
	public class IsTower : Consideration
	{
		[SerializeField] private bool Reverse = true;

		public IsTower() { }

		protected override void DoFilter(Intelligence intelligence, TileController current)
		{
			var unit = current.m_UnitInTile;
			if (unit != null && intelligence.m_Unit != unit)
			{
				var verify = unit is TowerController;
				if (Reverse)
					verify = !verify;

				if (verify && CheckIsInFilter(unit))
				{
					m_FilteredUnits.Add(current);
				}
			}
		}
	}
}
