/*
 * Gives combat modifiers only when an auto fights a Sniper or a Sniper fights an auto, looking at
 * the performer and the unit on the receiving tile; outside combat it adds nothing.
 */
using Revolution.Game.Unit;

namespace Revolution.Game.GameTalents {
    public class HunterTalent : TalentData {
		internal override StatusSet GetCombatModifiers(InteractionData interactionData) {
			UnitController donee = interactionData.m_Performer;
			// Assumes the receiving tile holds a unit; m_UnitInTile is used without a check.
			UnitController receiver = interactionData.m_Receiver.m_UnitInTile;
			if (donee.IsAuto) {
				if (receiver.m_UnitInfo.m_Role == GameManager.Instance.RoleLayerManager.NameToLayer("Sniper")) {
					return m_Modifiers;
				}
			} else {
				if (receiver.IsAuto && donee.m_UnitInfo.m_Role == GameManager.Instance.RoleLayerManager.NameToLayer("Sniper")) {
					return m_Modifiers;
				}
			}
            return default(StatusSet);
		}

        internal override StatusSet GetModifiers(UnitController unitController) {
            return default(StatusSet);
        }
    }
}
