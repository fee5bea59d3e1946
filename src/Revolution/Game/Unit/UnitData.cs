/*
 * Holds one unit type's static setup: role and team layers, attack type, base talent, available
 * actions, prefab and art references, base stats, and the per-level stat step. UnitInfo.SetInitial
 * copies m_BaseStatus and m_LevelModifier and picks one entry of m_BaseModifiers at random.
 * UnitController.RefreshActionCosts copies the two action counts into the unit's turn budget.
 */
using Revolution.Game.GameActions;
using Revolution.Game.GameLayers;
using Revolution.Game.GameTalents;
using UnityEngine;

namespace Revolution.Game.Unit
{
    public class UnitData : ScriptableObject
    {
        [Header("Unit Configuration")]
        [RoleLayer]
        public int m_Role;
        [TeamLayer]
        public int m_Team;
        public AttackTypeEnum m_AttackType;
        public TalentData m_BaseTalent;
        public GameAction[] m_Actions;
        
        [Header("Asset Reference")]
        [PoolEnum]
        public int m_PrefebId;
        public Sprite m_ButtonSprite;
        public AnimatorOverrideController m_AnimatorController;
        public Sprite m_ClassSprite;
        public Sprite m_MissionPreviewSprite;
        
        [Header("Base Status")]
        public StatusSet m_BaseStatus;
        
        [Header("Modifiers to Sort")]
        public StatusSet[] m_BaseModifiers;
        
        [Header("Modifiers for Level")]
        public StatusSet m_LevelModifier;
        
        /// <summary>
        /// A non-empty value makes UnitInfo use it as the unit's name and full name instead of a
        /// generated one.
        /// </summary>
        public string m_HeroeName = string.Empty;
        public bool m_IsMale = true;
        
        [Range(1,10)]
        public int m_BaseCostActionCount = 1;
        [Range(1,10)]
        public int m_BaseFreeActionCount = 1;
    }
}
