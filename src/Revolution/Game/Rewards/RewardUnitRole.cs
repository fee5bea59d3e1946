/*
 * A role and team entry in a reward table, weighted by its inherited share.
 */
using Revolution.Game.GameLayers;
using UnityEngine;

namespace Revolution.Game.Rewards { 
    [System.Serializable]
    public class RewardUnitRole:RewardBase{
        [RoleLayer]
        public int m_Role;

        [TeamLayer]
        public int m_Team=3;
    }
}
