/*
 * Message ids for combat. Each field holds the int that MessagingManager.Hash returns for its name
 * string, computed once when the class is first used, so senders and listeners compare these ints
 * rather than strings.
 */
using TortaRia.Core.Messaging;

namespace Revolution.Game.Messaging
{
    public static class CombatEvent
    {
        public static readonly int UNIT_INTERACTION_FINISHED = MessagingManager.Hash("UnitInteractionFinished");
        public static readonly int TEAM_FINISHED = MessagingManager.Hash("TeamFinished");
        public static readonly int SELECT_UNIT = MessagingManager.Hash("SelectUnit");
        public static readonly int UNSELECT_UNIT = MessagingManager.Hash("UnselectUnit");
        public static readonly int RANGE_FOR_ACTION = MessagingManager.Hash("RangeForAction");
        public static readonly int CHANGE_UNIT = MessagingManager.Hash("ChangeUnit");
        public static readonly int CHANGE_UNIT_FOR_ACTION = MessagingManager.Hash("ChangeUnitForAction");
        public static readonly int UNIT_INTERACTION = MessagingManager.Hash("UnitInteraction");
        public static readonly int TILE_INTERACTION = MessagingManager.Hash("TileInteraction");
        public static readonly int PERFORM_ACTION_SELECT = MessagingManager.Hash("PerformActionSelect");
        /// <summary>
        /// These two are hashed from upper-case names, unlike the others, so code that hashes a
        /// name directly must use this exact spelling.
        /// </summary>
        public static readonly int AUTO_JOIN = MessagingManager.Hash("AUTO_JOIN");
        public static readonly int AUTO_EJECT = MessagingManager.Hash("AUTO_EJECT");
        public static readonly int COMBAT_RESULT_FINISH_INTERACTION = MessagingManager.Hash("CombatResultFinishInteraction");
        public static readonly int UNIT_GAIN_XP = MessagingManager.Hash("UnitGainXp");
        public static readonly int UNIT_GAIN_LEVEL = MessagingManager.Hash("UnitGainLevel");
        public static readonly int SHOW_FEEDBACK = MessagingManager.Hash("ShowFeedback");
        public static readonly int SHOW_HP_BAR = MessagingManager.Hash("ShowHpBar");
        public static readonly int ACTION_PERFORMED = MessagingManager.Hash("ActionPerformed");
        public static readonly int PERFORMING_ACTION = MessagingManager.Hash("PerformingAction");

        /// <summary>
        /// Unlike the other fields this one is not readonly, so any assignment changes the id seen
        /// by every later sender and listener; its name string also differs from the field name.
        /// </summary>
        public static int JOIN_IN_ACION = MessagingManager.Hash("PerformingJoinIn");
    }
}
