/*
 * Message ids for the mission selection screen. Each is computed once by MessagingManager.Hash
 * from its name, so senders and listeners share one int.
 */
using TortaRia.Core.Messaging;

namespace Revolution.Game.Messaging
{
    public static class MissionSelectionEvent
    {
        public static readonly int SELECT_MISSION = MessagingManager.Hash("SelectMission");
        public static readonly int CONFIRM_SELECTION = MessagingManager.Hash("ConfirmSelection");
        public static readonly int CANCEL_SELECTION = MessagingManager.Hash("CancelSelection");
        public static readonly int EXIT_TO_MENU = MessagingManager.Hash("ExitToMenu");
    }
}
