/*
 * Menu message id, hashed once from its name by MessagingManager.
 */
using TortaRia.Core.Messaging;

namespace Revolution.Game.Messaging
{
    public static class MenuEvent
    {
        public static readonly int SLOT_SELECTED = MessagingManager.Hash("SlotSelected");
    }
}
