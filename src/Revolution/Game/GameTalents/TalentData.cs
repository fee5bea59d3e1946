/*
 * Base talent asset. Its virtual hooks do nothing by default; GetModifiers returns the configured
 * m_Modifiers unchanged, and GetCombatModifiers returns zero. Subclasses override whichever hooks
 * their effect needs.
 */
using Revolution.Game.GameActions;
using Revolution.Game.Unit;
using UnityEngine;

namespace Revolution.Game.GameTalents {
    public class TalentData : ScriptableObject {
        [Header("Talent Config")]
        public string m_TalentName;

        /// <summary>
        /// The inspector limits this to levels 1 through 3.
        /// </summary>
        [Range(1, 3)]
        [SerializeField]
        public int m_LevelRequired = 1;
        public string m_Description;

        public Sprite m_Icon;

        public StatusSet m_Modifiers;

        internal virtual void Setup() {}

        internal virtual void ClearModifiers(UnitController unitController) { }

        internal virtual void ApplyModifiers(UnitController unitController) { }

        internal virtual StatusSet GetCombatModifiers(InteractionData interactionData) {
            return default(StatusSet);
        }

        internal virtual StatusSet GetModifiers(UnitController unitController) {
            return m_Modifiers;
        }
    }
}
