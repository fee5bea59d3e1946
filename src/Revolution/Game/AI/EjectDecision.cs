/*
 * Eject choice that uses the base consideration product once the unit can still take an action
 * with cost. Unlike attack or heal, it does not also ask to move when a move consideration was
 * present.
 */
using Revolution.Game.Map;
using System;

namespace Revolution.Game.AI
{
	public class EjectDecision : DecisionMaker
	{
		public EjectDecision() { }

		/// <summary>
		/// Needs an action with cost.
		/// </summary>
		public override float EvaluateScore(Intelligence intelligence, TileController[] possibleTargets, bool debug)
		{
			if (!intelligence.m_Unit.CanPerformActionWithCost)
				return 0f;

			return base.EvaluateScore(intelligence, possibleTargets, debug);
		}

		public override Type GetDecisionType()
		{
			return typeof(Game.GameActions.EjectAction);
		}
	}
}
