namespace Revolution.Game.SaveSystem
{
    /// <summary>
    /// Holds information about the state of the slot.
    /// </summary>
    [System.Serializable]
    public class SlotInfo
    {
        /// <summary> Is this a save slot or empty? </summary>
        public bool m_Empty;

        /// <summary> Creation date of the slot (yyyy/MM/dd HH:mm:ss). </summary>
        public string m_CreatedAt;

        /// <summary> Last updated date of the slot (yyyy/MM/dd HH:mm:ss). </summary>
        public string m_LastUpdated;

        /// <summary> The amount of playable game time (not actual time) that this save slot has been played. </summary>
        public int m_SecondsPlayed;

        /// <summary> Last missionActId unlocked in the mission menu</summary>
        public int m_LastMissionAct;

        /// <summary> Last missionId unlocked in the mission menu </summary>
        public int m_LastMissionID;

        /// <summary> Last missionfChapterId unlocked in the mission menu </summary>
        public int m_LastChapterID;

        /// <summary>
        /// Returns an empty slot information instance.
        /// </summary>
        public SlotInfo()
        {
            ClearSlot();
        }

        public void ClearSlot()
        {
            // A cleared slot counts as empty, and LoadSlotData stamps a new creation date on the
            // next load.
            m_Empty = true;
            m_CreatedAt = string.Empty;
            m_LastUpdated = string.Empty;
            m_SecondsPlayed = 0;
            // Act and chapter start at 1, while the mission ID starts at 0.
            m_LastMissionAct = 1;
            m_LastMissionID = 0; // Starts at 0
            m_LastChapterID = 1;
        }
    }
}
