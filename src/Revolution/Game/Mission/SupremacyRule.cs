/*
 * Wins once the enemy team has no moving units alive. m_Won only changes in UpdateGoal, so
 * GoalReached stays false until the first update even if no moving units exist.
 */
using Revolution.Game.Data.Mission;
using Revolution.Game.GameMenu;

namespace Revolution.Game.Mission
{
    public class SupremacyRule : GoalRule
    {
        private bool m_Won;
        private int m_Units; // initial moving units alive

        public SupremacyRule(MissionGoalDescriptor descriptor, CombatController controller) : base(descriptor, controller)
        {
            m_Units = m_CombatController.EnemyTeam.MovingUnitsAlive;
        }

        /// <summary>
        /// Fraction of the starting moving units still alive: 2 of 8 left gives 0.25, so the value
        /// falls as the goal nears.
        /// </summary>
        public override float GoalProgress()
        {
            return (float)m_CombatController.EnemyTeam.MovingUnitsAlive / m_Units;
        }

        public override bool GoalReached()
        {
            return m_Won;
        }

        public override void UpdateGoal(InteractionData interactionData)
        {
            m_Won = !m_CombatController.EnemyTeam.HasMovingUnitsAlive();
        }
    }
}
