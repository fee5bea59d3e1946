/*
 * Leadership talent: when applied it puts its modifiers as a buff on every tile next to the unit,
 * and it removes that buff from the same neighbourhood when cleared. Setup must run first, since
 * both hooks use the map controller it looks up. Each time an allied Rebel leader first buffs a
 * given same-side unit, one achievement step is incremented; m_BuffedUnits records which leader
 * and receiver pairs, keyed by instance ID, have already counted.
 */
using System.Collections.Generic;
using Revolution.Game.Map;
using Revolution.Game.Unit;
using UnityEngine;

namespace Revolution.Game.GameTalents {
    public class LiderTalent : TalentData {
        private MapController m_MapController;
        
        /// <summary>
        /// Maps a leader's instance ID to the instance IDs of the units it has already been
        /// credited for buffing.
        /// </summary>
        private Dictionary<int, HashSet<int>> m_BuffedUnits;
        internal override void Setup() {
            base.Setup();
            m_MapController = FindObjectOfType<MapController>();
            m_BuffedUnits = new Dictionary<int, HashSet<int>>();
        }

        internal override void ClearModifiers(UnitController unitController) {
            // Uses the unit's current tile, so it reaches the tiles ApplyModifiers buffed only if
            // the unit has not moved between the two calls.
            TileController[] neigbourTiles = m_MapController.GetNeigbourTiles(unitController.m_Tile);
            for (int i = 0; i < neigbourTiles.Length; i++) {
                neigbourTiles[i].RemoveUnitBuff(unitController);
            }
        }

        internal override void ApplyModifiers(UnitController unitController) {
            TileController[] neigbourTiles = m_MapController.GetNeigbourTiles(unitController.m_Tile);
            for (int i = 0; i < neigbourTiles.Length; i++) {
                TileController neigbourTile = neigbourTiles[i];
                neigbourTile.AddUnitBuff(unitController, m_Modifiers);
                if (neigbourTile.HasUnit) {
                    DistributeAchievements(unitController, neigbourTile.m_UnitInTile);
                }
            }
        }

        /// <summary>
        /// Distributes the achievements.
        /// </summary>
        /// <param name="donee">The donee.</param>
        /// <param name="receiver">The receiver.</param>
        private void DistributeAchievements(UnitController donee, UnitController receiver) {
            // Counts only when the leader is on the ALLY side, has the Rebel role, and is on the
            // same side as the receiver.
            int role = GameManager.Instance.RoleLayerManager.NameToLayer("Rebel");
            if (donee.IsAlly(Alignment.ALLY) && donee.m_UnitInfo.m_Role == role && donee.IsAlly(receiver.m_UnitInfo.m_Alignment)) {
                HashSet<int> instanceSet = null;
                // Adds an empty set on first sight so the lookup below always finds one for this
                // leader.
                if (!m_BuffedUnits.ContainsKey(donee.GetInstanceID())) {
                    m_BuffedUnits.Add(donee.GetInstanceID(), new HashSet<int>());
                }
                bool donorExists = m_BuffedUnits.TryGetValue(donee.GetInstanceID(), out instanceSet);
                if (instanceSet != null) {   
                    bool receiverExists = instanceSet.Contains(receiver.GetInstanceID());
                    // Each receiver is counted once per leader, so re-buffing the same neighbour
                    // on later turns does not increment the achievement again.
                    if (donorExists && !receiverExists) {
                        instanceSet.Add(receiver.GetInstanceID());
                        GameManager.Instance.PlayService.IncrementAchievement("YOUR_ACHIEVEMENT_ID");
                    }
                }
            }
        }

        /// <summary>
        /// Returns zero because its effect reaches neighbours through tile buffs, not the unit's
        /// own stats.
        /// </summary>
        internal override StatusSet GetModifiers(UnitController unitController) {
            return default(StatusSet);
        }
	}
}
