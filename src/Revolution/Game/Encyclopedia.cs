using System.Collections.Generic;
using UnityEngine;

namespace Revolution.Game
{
    /// <summary>
    /// Data asset with every encyclopedia entry; the screen builds one button per entry.
    /// </summary>
    public class Encyclopedia : ScriptableObject
    {
        public List<EncyclopediaEntry> m_Entries = new List<EncyclopediaEntry>();

        /// <summary>
        /// Returns the entry with the given id, or null when no entry has it.
        /// </summary>
        public EncyclopediaEntry GetById(int id)
        {
            foreach (EncyclopediaEntry entry in m_Entries)
            {
                if ((int)entry.m_Id == id)
                {
                    return entry;
                }
            }
            return null;
        }
    }
}
