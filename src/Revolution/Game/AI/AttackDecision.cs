/*
 * Attack choice for an AI unit. It scores zero unless the unit can still take an action with cost,
 * and otherwise uses the weighted consideration product from the base class.
 */
using Revolution.Game.GameActions;
using Revolution.Game.Map;
using System;

namespace Revolution.Game.AI
{
	public class AttackDecision : DecisionMaker
	{
		public AttackDecision() { }

		public override float EvaluateScore(Intelligence intelligence, TileController[] possibleTargets, bool debug)
		{
			if (!intelligence.m_Unit.CanPerformActionWithCost)
				return 0f;

			return base.EvaluateScore(intelligence, possibleTargets, debug);
		}

		public override Type GetDecisionType()
		{
			return typeof(AttackAction);
		}

		/// <summary>
		/// Also asks for a move when the last evaluation included an IsInMove consideration.
		/// </summary>
		public override bool NeedsToMove
		{
			get { return base.NeedsToMove || ContainsMove; }
		}
	}
}
