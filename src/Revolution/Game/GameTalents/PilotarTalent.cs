/*
 * Grants the configured modifiers only to a unit carrying a pilot whose role is Pilot; otherwise,
 * and for a null controller, it returns an all-zero StatusSet.
 */
using Revolution.Game.Unit;

namespace Revolution.Game.GameTalents {
    public class PilotarTalent : TalentData {
        internal override StatusSet GetModifiers(UnitController unitController) {
            if (unitController && unitController.m_UnitInfo.m_PilotInfo != null && unitController.m_UnitInfo.m_PilotInfo.m_Role == GameManager.Instance.RoleLayerManager.NameToLayer("Pilot")) {
				return m_Modifiers;
			}
			return default(StatusSet);
        }
    }
}
