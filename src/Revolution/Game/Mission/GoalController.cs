/*
 * Owns the mission's single goal rule. Init must run before Won or UpdateEvaluation: it picks the
 * retake goal or the normal goal from the mission data and builds the matching rule through
 * GoalRule.MakeRule. UpdateEvaluation refreshes the rule and then reports whether the goal is
 * reached.
 */
using System;
using Revolution.Game.Data.Mission;
using Revolution.Game.GameMenu;

namespace Revolution.Game.Mission
{
    [Serializable]
    public class GoalController
    {
        private CombatController m_CombatController;
        internal GoalRule m_MainGoalRule;

        public void Init(CombatController controller)
        {
            m_CombatController = controller;

            var goalDecriptor = controller.IsRetakeMission
                ? controller.Mission.m_Data.m_RetakeGoal : controller.Mission.m_Data.m_Goal;

            InitRule(goalDecriptor);
        }

        private void InitRule(MissionGoalDescriptor descriptor)
        {
            m_MainGoalRule = GoalRule.MakeRule(descriptor, m_CombatController);
        }

        public bool Won()
        {
            return m_MainGoalRule.GoalReached();
        }

        public bool UpdateEvaluation(InteractionData interaction)
        {
            m_MainGoalRule.UpdateGoal(interaction);

            return Won();
        }
    }
}
