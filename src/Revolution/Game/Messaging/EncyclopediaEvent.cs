using TortaRia.Core.Messaging;
using TortaRia.Core.Messaging.EventSystem;

namespace Revolution.Game.Messaging
{
    /// <summary>
    /// Sent on the "GameManager" channel when an encyclopedia entry is unlocked for the first time.
    /// The key is hashed from its name on first use.
    /// </summary>
    public class EncyclopediaEvent : SimpleEvent
    {
        public static readonly int ENTRY_UNLOCKED = MessagingManager.Hash("EntryUnlocked");

        public EncyclopediaManager.Entries m_EntryId;

        public EncyclopediaEvent(EncyclopediaManager.Entries entryId)
        {
            m_EntryId = entryId;
        }
    }
}
