/*
 * Consideration that ignores the targets and leaves them unchanged. It reads the main goal's
 * progress from the scene's CombatController on each call and uses that value directly as its
 * score when it falls within the configured bounds.
 */
using Revolution.Game.GameMenu;
using Revolution.Game.Map;
using UnityEngine;

namespace Revolution.Game.AI
{
    public class IsInGoalProgress : Consideration
    {
        /// <summary>
        /// Set on the asset; a progress outside this range scores 0.
        /// </summary>
        [SerializeField, Range(0,1)]
        private float m_MinProgress;
        [SerializeField, Range(0,1)]
        private float m_MaxProgress;
        
        public override float Score(Intelligence intelligence, ref TileController[] targets)
        {
            CombatController combatController = FindObjectOfType<CombatController>();
            float goalProgress = combatController.m_GoalController.m_MainGoalRule.GoalProgress();
            
            // Both bounds are inclusive. With a range of 0.2–0.6, progress 0.6 returns 0.6 and
            // 0.61 returns 0. Progress 0 returns 0 either way.
            if (goalProgress < m_MinProgress || goalProgress > m_MaxProgress)
            {
                return 0.0f;
            }
            else
            {
                return goalProgress;
            }
        }

        protected override void DoFilter(Intelligence intelligence, TileController current)
        {
        }
    }
}
