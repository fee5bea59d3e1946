/*
 * One weighted entry of a reward table; SetRuntime turns its share into a running total by adding
 * the previous entry's total.
 */
using Revolution.Game.GameLayers;
using UnityEngine;

namespace Revolution.Game.Rewards { 
    [System.Serializable]
    public class RewardBase{
        [Range(0,1)]
        public float m_Percent;

        [System.NonSerialized]
        internal float m_PercentRuntime;

        internal float SetRuntime(float prevPercent)
        {
            m_PercentRuntime = m_Percent + prevPercent;
            return m_PercentRuntime;
        }
    }
}
