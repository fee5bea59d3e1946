/*
 * Win rule that requires every enemy marked as a target to be dead. The constructor snapshots
 * which living enemies carry m_Target, which fixes the total. Each UpdateGoal recounts the living
 * targets and stores the difference as the kill count, which GoalProgress and GoalReached both
 * read. If no enemy is a target, GoalReached is true from the start.
 */
using System;
using System.Collections.Generic;
using Revolution.Game.Data.Mission;
using Revolution.Game.GameMenu;
using Revolution.Game.Unit;

namespace Revolution.Game.Mission
{
    public class DestroyRule : GoalRule
    {
        private readonly List<UnitController> m_Targets;
        private int m_TargetKilled;

        public DestroyRule(MissionGoalDescriptor descriptor, CombatController controller) : base(descriptor, controller)
        {
            var targetList = new List<UnitController>();

            for (var i = 0; i < m_CombatController.EnemyTeam.AllUnitsAlive.Count; i++)
            {
                var unit = m_CombatController.EnemyTeam.AllUnitsAlive[i];

                if (unit.m_UnitInfo.m_Target)
                {
                    targetList.Add(unit);
                }
            }
            m_Targets = targetList;
        }

        public override float GoalProgress()
        {
            return (float)m_TargetKilled / m_Targets.Count;
        }

        public override bool GoalReached()
        {
            return m_TargetKilled == m_Targets.Count;
        }

        public override void UpdateGoal(InteractionData interactionData)
        {
            var alive = 0;

            for (var i = 0; i < m_CombatController.EnemyTeam.AllUnitsAlive.Count; i++)
            {
                var unit = m_CombatController.EnemyTeam.AllUnitsAlive[i];
                // An enemy auto with no pilot counts as killed for this goal, even though it is
                // still in the alive list.
                if (unit.IsAuto)
                {
                    var auto = unit as AutoController;
                    if (auto != null && auto.m_Pilot == null)
                        continue;
                }
                alive += Convert.ToInt32(m_CombatController.EnemyTeam.AllUnitsAlive[i].m_UnitInfo.m_Target);
            }

            // Example: three targets at start with one still alive gives 2 killed and a progress
            // of 2/3. interactionData is not used.
            m_TargetKilled = m_Targets.Count - alive;
        }
    }
}
