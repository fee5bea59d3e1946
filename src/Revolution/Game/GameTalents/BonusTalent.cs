/*
 * Adds nothing, so its modifiers are the configured m_Modifiers, always.
 */
using UnityEngine;
using Revolution.Game.Unit;

namespace Revolution.Game.GameTalents {
    public class BonusTalent : TalentData {
    }
}
