/*
 * A level entry in a reward table, weighted by its inherited share.
 */
using UnityEngine; 

namespace Revolution.Game.Rewards { 
    [System.Serializable]
    public class RewardUnitLevel:RewardBase{
        [Range(1,3)]
        public int m_Level;
    }
}
