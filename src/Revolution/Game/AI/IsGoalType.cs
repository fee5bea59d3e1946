/*
 * Consideration that ignores the targets and leaves them unchanged. It scores 1 when the current
 * mission's goal type equals m_Goal and 0 otherwise, finding the scene's CombatController on every
 * Score call.
 */
using Revolution.Game.Data.Mission;
using Revolution.Game.GameMenu;
using Revolution.Game.Map;
using UnityEngine;

namespace Revolution.Game.AI
{
    public class IsGoalType : Consideration
    {
        [SerializeField] private MissionGoalDescriptor.GoalType m_Goal;
        
        public override float Score(Intelligence intelligence, ref TileController[] targets)
        {
            CombatController combatController = FindObjectOfType<CombatController>();
            
            return combatController.Mission.m_Data.m_Goal.m_Type == m_Goal ? 1.0f : 0.0f;
        }

        /// <summary>
        /// Left empty because Score never calls it.
        /// </summary>
        protected override void DoFilter(Intelligence intelligence, TileController current)
        {
        }
    }
}
