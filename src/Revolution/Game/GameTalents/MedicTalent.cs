/*
 * Overrides GetModifiers so the unit's own stats always get an all-zero StatusSet.
 */
using Revolution.Game.Unit;

namespace Revolution.Game.GameTalents {
    public class MedicTalent : TalentData {
        internal override StatusSet GetModifiers(UnitController unitController) {
            return default(StatusSet);
        }
    }
}
