/*
 * Reward tables for one act: weighted levels, weighted roles, and how many units a retake grants.
 */
using Revolution.Game.GameLayers;
using UnityEngine;

namespace Revolution.Game.Rewards { 
    public class RewardUnitsPerActData:ScriptableObject{
        [Range(1,3)]
        public int m_Act;

        public RewardUnitLevel[] m_UnitsLevelToSort;
        public RewardUnitRole[] m_UnitsToSort;
        [Range(1, 10)]
        public int m_UnitsPerRetake=2;

        /// <summary>
        /// Each table restarts at zero, so the two totals stay separate; shares 0.2, 0.5, 0.3 give
        /// totals 0.2, 0.7, 1.0.
        /// </summary>
        internal void SetRuntimes()
        {
            float percent = 0;
            for (int j = 0; j < m_UnitsLevelToSort.Length; ++j) {
                RewardUnitLevel unitLevel = m_UnitsLevelToSort[j];
                percent = unitLevel.SetRuntime(percent);
            }

            percent = 0;
            for (int i = 0; i < m_UnitsToSort.Length; ++i) {
                RewardUnitRole unitRole = m_UnitsToSort[i];
                percent = unitRole.SetRuntime(percent);
            }
        }
    }
}
