namespace Revolution.Game.GameTalents
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class TalentLibrary : MonoBehaviour
    {
        [SerializeField]
        private TalentData[] m_TalentData;
        private Dictionary<string, TalentData> m_Dictionary;
        /// <summary>
        /// Both lookups are rebuilt at runtime from the serialized array.
        /// </summary>
        private Dictionary<int, TalentData[]> m_TalentsByLevel; // WARNING: dictionaries are not serializable

        /// <summary>
        /// Awakes this instance.
        /// </summary>
        private void Awake()
        {
            this.Setup();
        }

        /// <summary>
        /// Setups this instance.
        /// </summary>
        private void Setup()
        {
            this.m_Dictionary = new Dictionary<string, TalentData>();
            for (int i = 0; i < this.m_TalentData.Length; i++)
            {
                // Add throws on a duplicate talent name, so every name in the array must be
                // unique.
                this.m_Dictionary.Add(this.m_TalentData[i].m_TalentName, this.m_TalentData[i]);
            }

            this.m_TalentsByLevel = new Dictionary<int, TalentData[]>();
            // Only levels 2 and 3 are indexed; any other level is missing from the lookup.
            for (int i = 2; i <= 3; i++)
            {
                this.m_TalentsByLevel.Add(i, this.GetListOfTalentsByLevelRequired(i));
            }
        }

        /// <summary>
        /// Gets the specified talent by name.
        /// </summary>
        /// <param name="talentName">Name of the talent.</param>
        /// <returns></returns>
        public TalentData Get(string talentName)
        {
            // when compiling needs to recreate the array/dict
            if (m_Dictionary == null || this.m_Dictionary.Count != this.m_TalentData.Length)
            {
                // Rebuilds when the dictionary is missing or its size no longer matches the array.
                this.Setup();
            }

            TalentData data;
            if (!m_Dictionary.TryGetValue(talentName, out data))
            {
                // An unknown name is logged and null is returned.
                Debug.LogError("Talent not found >> " + talentName);
            }

            return data;
        }

        /// <summary>
        /// Gets the talents by level.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <returns></returns>
        public TalentData[] GetTalentsByLevel(int level)
        {
            // The level map holds only 2 entries, so unless the array has exactly 2 talents, every
            // call here rebuilds the maps.
            if (m_TalentsByLevel == null || this.m_TalentsByLevel.Count != this.m_TalentData.Length)
            {
                this.Setup();
            }

            // Any level other than 2 or 3 throws KeyNotFoundException.
            return this.m_TalentsByLevel[level];
        }

        /// <summary>
        /// Gets the list of talents by level required.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <returns></returns>
        private TalentData[] GetListOfTalentsByLevelRequired(int level)
        {
            if (m_Dictionary == null || this.m_Dictionary.Count != this.m_TalentData.Length)
            {
                this.Setup();
            }

            List<TalentData> list = new List<TalentData>();
            for (int i = 0; i < this.m_TalentData.Length; i++)
            {
                if (this.m_TalentData[i].m_LevelRequired == level)
                {
                    list.Add(this.m_TalentData[i]);
                }
            }

            // Returns an empty array when no talent needs that level.
            return list.ToArray();
        }
    }
}
