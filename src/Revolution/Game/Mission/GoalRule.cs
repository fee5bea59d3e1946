/*
 * Base class and factory for mission win rules. MakeRule maps a descriptor's m_Type to
 * DestroyRule, DefeatRule or SupremacyRule, and returns null for any other value. Subclasses
 * recompute their state in UpdateGoal, and GoalReached and GoalProgress report that state.
 */
using Revolution.Game.Data.Mission;
using Revolution.Game.GameMenu;

namespace Revolution.Game.Mission
{
    public abstract class GoalRule
    {
        protected MissionGoalDescriptor m_Descriptor;
        protected CombatController m_CombatController;

        public abstract bool GoalReached();

        public abstract float GoalProgress();

        public abstract void UpdateGoal(InteractionData interactionData);

        public GoalRule(MissionGoalDescriptor descriptor, CombatController controller)
        {
            m_Descriptor = descriptor;
            m_CombatController = controller;
        }

        /// <summary>
        /// Dispatch uses m_Type alone, not the descriptor's class, so the type written by each
        /// descriptor constructor decides which rule is built.
        /// </summary>
        public static GoalRule MakeRule(MissionGoalDescriptor descriptor, CombatController controller)
        {
            switch (descriptor.m_Type)
            {
                case MissionGoalDescriptor.GoalType.Destroy:
                    return new DestroyRule(descriptor, controller);
                case MissionGoalDescriptor.GoalType.Defeat:
                    return new DefeatRule(descriptor, controller);
                case MissionGoalDescriptor.GoalType.Supremacy:
                    return new SupremacyRule(descriptor, controller);
                default:
                    return null;
            }
        }
    }

}
