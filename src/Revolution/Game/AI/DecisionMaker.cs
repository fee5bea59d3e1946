/*
 * Base class for AI choices. Each subclass names the game action it stands for, and its score is
 * its weight multiplied by the evaluated result of each consideration in its controller.
 * Considerations receive the target array by reference and may narrow or reorder it. The first
 * tile left in the array becomes the target that Target and the move subclasses read later.
 * Evaluation also records whether range or move considerations were present, and NeedsToMove
 * overrides read that.
 */
using System;
using Revolution.Game.Map;
using UnityEngine;

namespace Revolution.Game.AI
{
	[Serializable]
	public abstract class DecisionMaker : ScriptableObject
	{
		[SerializeField, Range(0, 5)] private float m_Weight;
		[SerializeField] protected ConsiderationController m_ConsiderationController;

		/// <summary>
		/// Set only when a non-zero score is returned; a zero score leaves the previous target in
		/// place.
		/// </summary>
		protected TileController m_Target;

		public abstract Type GetDecisionType();

		private bool m_ContainsReach;
		/// <summary>
		/// The true start value lasts only until the first evaluation, because ResetEvaluation
		/// clears it.
		/// </summary>
		private bool m_ContainsMove = true;

		public virtual float EvaluateScore(Intelligence intelligence, TileController[] possibleTargets, bool debug)
		{
			ResetEvaluation();

			var considerations = m_ConsiderationController.m_Considerations;

			// Example: weight 2 with evaluated results 0.5 and 0.8 gives 2 times 0.5 times 0.8 =
			// 0.8.
			var finalScore = m_Weight;
			for (var i = 0; i < considerations.Length; i++)
			{
				var consideration = considerations[i];
				VerifyConsideration(consideration);

				// Passed by ref so a consideration can swap in its filtered, ordered targets for
				// the next consideration and for the final pick.
				var considerationScore = consideration.Score(intelligence, ref possibleTargets);

				var evaluatedTreshold = consideration.Evaluate(considerationScore);
				if(evaluatedTreshold < 0.00001f)
					evaluatedTreshold = 0f;
				
				if (debug)
					AIDebug.Debug(string.Format("consideration = {0}, considerationScore = {1}, evaluatedScore = {2} ", consideration.name, considerationScore, evaluatedTreshold));

				// Any consideration that evaluates to near zero vetoes the whole decision and
				// skips the rest.
				if (evaluatedTreshold == 0f)
				{
					return 0;
				}

				finalScore *= Mathf.Clamp01(evaluatedTreshold);
			}

			if (possibleTargets.Length <= 0)
				return 0;

			m_Target = possibleTargets[0];

			if (debug)
				AIDebug.Debug(string.Format("finalScor = {0}", finalScore));
			return finalScore;
		}

		private void VerifyConsideration(Consideration consideration)
		{
			if (consideration is IsInRange)
			{
				m_ContainsReach = true;
			} else if (consideration is IsInMove)
			{
				m_ContainsMove = true;
			}
		}

		/// <summary>
		/// Runs at the start of every evaluation so the flags describe only the current
		/// consideration list.
		/// </summary>
		private void ResetEvaluation()
		{
			m_ContainsReach = false;
			m_ContainsMove = false;
		}

		public virtual TileController Target
		{
			get { return m_Target; }
		}

		internal virtual bool ContainsMove
		{
			get { return m_ContainsMove; }
		}

		internal virtual bool ContainsReach
		{
			get { return m_ContainsReach; }
		}

		public virtual bool NeedsToMove
		{
			get { return GetDecisionType() == typeof(Game.GameActions.MoveAction); }
		}
	}
}
