/*
 * Runs one unit on the board by tying together its UnitInfo record, a UnitStateController added at
 * Awake, and a UnitFacade that drives animation and sound. Setup copies m_UnitInfo.m_Data into
 * m_UnitData, so the info must already hold loaded data; Start then reads m_UnitData for the
 * attack type. Each turn's action allowance lives in two counters: Refresh resets them from the
 * data, and the Consume methods spend them. Stats are layered through UnitInfo, with tile
 * modifiers changed by SetTile and talent modifiers rebuilt by UpdateTalentsModifiers. Damage,
 * death, XP and level-up go through the state controller, and OnUnitDie is raised last on death.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TortaRia.Core;
using Revolution.Game.GameActions;
using Revolution.Game.Map;
using Revolution.Game.UI;
using I2.Loc;
using TMPro;
using Revolution.Game.AI;

namespace Revolution.Game.Unit
{
    public abstract class UnitController : BaseInteractableController
    {
        [HideInInspector] public UnitInfo m_UnitInfo;
        
        internal TileController m_Tile;
        Dictionary<int, GameAction> m_Actions;
        internal UnitStateController m_StateController;
        
        /// <summary>
        /// Cost actions are the ones gated by CanPerformActionWithCost; RefreshActionCosts
        /// overwrites this value, so the serialized value only matters until then.
        /// </summary>
        [SerializeField] protected int m_CostActionCount = 1;
        /// <summary>
        /// Free actions are the budget for moving; see CanPerformAction.
        /// </summary>
        [SerializeField] protected int m_FreeActionCount = 1;
        /// <summary>
        /// Raised at the end of Die, after the unit has left its tile and entered the die state.
        /// </summary>
        public Action<UnitController> OnUnitDie;
        
        [SerializeField] UITargetArrow m_TargetArrow;
        [SerializeField] internal Animator m_Animator;
        
        /// <summary>
        /// Stays null until GetRenderers runs; Blink does nothing until then.
        /// </summary>
        Renderer[] m_Renderers = null;
     
        internal bool m_Hero = false;
        
        internal UnitData m_UnitData {  get; private set; }

        public virtual SpecialDamageType DamageType 
        {
            get {
                return SpecialDamageType.NONE;
            }
        }

        public virtual bool IsOccupied { get { return true; } }

        internal virtual bool IsAlive
        {
            // A unit whose HP was clamped to 0 by TakeHit counts as dead here.
            get { return m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent > 0; }
        }

        internal virtual bool CanPerformAnyAction
        {
            get {
                if (!CanPerformActionWithCost)
                    return false;
                return CanPerformActionWithCost || CanPerformActionWithNoCost; }
        }

        internal virtual bool CanPerformActionWithCost
        {
            get { return m_CostActionCount > 0; }
        }

        internal virtual bool CanPerformActionWithNoCost
        {
            get { return m_FreeActionCount > 0; }
        }
        
        internal bool HasIntelligence
        {
            get {return Intelligence != null;}
        }

        internal Intelligence Intelligence
        {
            get;private set;
        }

        internal abstract bool IsAuto { get; }

        internal abstract bool IsTower { get; }
        
        void Awake()
        {
            m_UnitInfo = new UnitInfo();
            // The state controller is created in code, so the prefab must not carry one; its
            // facade gets the Animator, UnitSFX and UnitVFX found on this object.
            m_StateController = gameObject.AddComponent<UnitStateController>();
          
            if (m_StateController != null)
            {
                m_StateController.m_UnitFacade = new UnitFacade(this, m_Animator, GetComponent<UnitSFX>(), GetComponent<UnitVFX>());
            }

            Intelligence = GetComponent<Intelligence>();

            // Sets the sprite's sorting order to 1 if the animator object has a SpriteRenderer.
            var sprRend = m_Animator.GetComponent<SpriteRenderer>();
            if (null != sprRend) sprRend.sortingOrder = 1;
        }

        protected virtual void Start()
        {
            // Start reads m_UnitData, so Setup has to have run before the first frame or this
            // throws.
            if (m_StateController && m_StateController.m_UnitFacade != null)
                m_StateController.m_UnitFacade.AttackType = m_UnitData.m_AttackType;
            RefreshActionCosts();
        }
        
        public virtual void Clear()
        {
            m_UnitInfo = null;
            m_UnitData = null;
            m_Tile = null;
            m_Renderers = null;
        }
        
        public virtual void Refresh()
        {
            // Units not already idle are forced back to idle before the counters are reset for the
            // new turn.
            var currentState = m_StateController.GetCurrentState();
            if (!(currentState is IdleState))
            {
                m_StateController.SetState(m_StateController.m_IdleState);
            }
           
            RefreshActionCosts();
        }

        protected virtual void RefreshActionCosts()
        {
            m_CostActionCount = m_UnitInfo.m_Data.m_BaseCostActionCount;
            m_FreeActionCount = m_UnitInfo.m_Data.m_BaseFreeActionCount;
        }

        public virtual void ConsumeActionCosts()
        {
            // Unlike the single-step methods below, this ends the unit's turn outright by zeroing
            // both budgets.
            m_CostActionCount = 0;
            m_FreeActionCount = 0;
        }

        public void ConsumeActionWithNoCost()
        {
            // There is no floor, so counts may go below zero; the CanPerform checks only test for
            // > 0.
            m_FreeActionCount--;
        }

        public void ConsumeActionWithCost()
        {
            m_CostActionCount--;
        }

        public override void Setup(ScriptableObject data)
        {
            // The stat source is m_UnitInfo.m_Data, which LoadData or SetData must have filled
            // first.
            m_UnitData = m_UnitInfo.m_Data;
            
            // Saves the current XP and level as the "previous" values, giving a baseline for the
            // next gain.
            m_UnitInfo.m_PreviousXp = m_UnitInfo.m_CurrentXp;
            m_UnitInfo.m_PreviousLevel = m_UnitInfo.m_CurrentLevel;

            UpdateStatuts();
            
            // The lowercased role name becomes the facade's prefix for sound group names, for
            // example "{role}_attack".
            var role = GameManager.Instance.RoleLayerManager.LayerToName(m_UnitData.m_Role).ToLower();

            m_StateController.m_UnitFacade.m_Role = role;
            
            ShowTargetArrow();

        }
        
        internal void UpdateStatuts()
        {
            // The attribute set is rebuilt from the current HP stat, which at this point still
            // includes the previously stored talent modifiers; the talent modifiers are recomputed
            // only afterwards.
            m_UnitInfo.m_CurrentAttributeSet = new AttributeSet((int)m_UnitInfo.CurrentStatus.m_Hp);
            UpdateTalentsModifiers();
        }

        internal void SetUnitActions()
        {
            // Actions are keyed by their type's hash code. Two actions of the same type make
            // Dictionary.Add throw.
            m_Actions = new Dictionary<int, GameAction>();

            for(int i = 0, n = m_UnitData.m_Actions.Length; i < n; i ++)
            {
                GameAction action = m_UnitData.m_Actions[i];      
                Type actionType = action.GetType();
                m_Actions.Add(actionType.GetHashCode(), action);
            }
        }

        internal void SetTile(TileController tile)
        {
            // Leaving a tile clears its occupant and buff, and drops the tile modifiers. Passing
            // null stops here, which detaches the unit without placing it.
            if (m_Tile != null)
            {
                m_Tile.RemoveUnitBuff(this);
                m_Tile.m_UnitInTile = null;
                RemoveTileModifiers();
                if (tile == null)
                {
                    return;
                }
            }
            m_Tile = tile;
            m_Tile.m_UnitInTile = this;
            AddTileModifiers();

            // Talent modifiers are recomputed after the new tile modifiers are set, since talents
            // receive this controller and may read its tile.
            UpdateTalentsModifiers();

            // The tile's 2D Position maps to world x and z, and the local y is then forced to 0 so
            // the unit sits flat on its parent.
            transform.position = new Vector3(m_Tile.Position.x, transform.position.y, m_Tile.Position.y);
            var localPosition = transform.localPosition;
            localPosition.y = 0;
            transform.localPosition = localPosition;

        }

        internal void AddTileModifiers()
        {
            // Tile modifiers replace any earlier tile status rather than adding to it.
            m_UnitInfo.SetTileStatus(m_Tile.GetModifiers(this));
        }

        internal void RemoveTileModifiers()
        {
            m_UnitInfo.SetTileStatus(new StatusSet());
        }

        internal virtual bool IsEnemy(Alignment unitAlignment)
        {
            // A NONE alignment on either side makes the units neither enemies nor allies.
            if (unitAlignment == Alignment.NONE || m_UnitInfo.m_Alignment == Alignment.NONE)
            {
                return false;
            }
            return !m_UnitInfo.m_Alignment.Equals(unitAlignment);
        }

        internal bool IsAlly(Alignment unitAlignment)
        {
            if (unitAlignment == Alignment.NONE || m_UnitInfo.m_Alignment == Alignment.NONE)
            {
                return false;
            }
            return m_UnitInfo.m_Alignment.Equals(unitAlignment);
        }

        internal virtual void Heal(int amount)
        {
            m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent += amount;
            // Clamps HP into the range 0 to HpMax; for example 8 HP + 5 with a max of 10 gives 10.
            m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent = Mathf.Clamp(m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent, 0, m_UnitInfo.m_CurrentAttributeSet.m_HpMax);
            Debug.Log(name + " Healed >> " + amount);
        }

        internal virtual void TakeHit(DamageInformation damageInfo)
        {
            // Damage of zero or less is ignored. For example, 5 HP hit for 7 goes to -2, is set to
            // 0, and Die runs.
            if (damageInfo.m_Damage > 0)
            {
                m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent -= damageInfo.m_Damage;
                if (m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent < 1)
                {
                    m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent = 0;
                    Die();
                }
            }
        }

        internal bool HasAction(Type actionType)
        {
            return m_Actions.ContainsKey(actionType.GetHashCode());
        }

        internal GameAction GetGameAction(Type actionType)
        {
            if (actionType == null) return null;
            // A type with no registered action throws KeyNotFoundException; use HasAction first.
            return m_Actions[actionType.GetHashCode()];
        }

        protected virtual void Die()
        {
            
            // The tile is released first so the board no longer sees the unit while the die state
            // and callbacks run.
            SetTile(null);
            ClearTalentsModifiers();
         
            m_StateController.ChangeState(m_StateController.m_DieState);
            FreeTargetArrow();
            if (OnUnitDie != null)
            {
                OnUnitDie(this);
            }
        }

        internal void GainXp(int xp)
        {
            // Units at level 3 gain no XP at all.
            if (m_UnitInfo.m_CurrentLevel<3)
            {
            m_UnitInfo.m_CurrentXp += xp;

            // Surplus XP carries over, but at most one level is gained per call. For example, 80 +
            // 50 XP against a 100 threshold leaves 30 and levels up once.
            int xpToLevelUp = GameRules.XpToLevelUp(m_UnitInfo);
            if (m_UnitInfo.m_CurrentXp >= xpToLevelUp)
            {
                m_UnitInfo.m_CurrentXp -= xpToLevelUp;
                SetLevelUpStateAndUpdateStatus();
            }
            else
            {
                m_StateController.ChangeState(m_StateController.m_GainXpState);
            }
            }
        }

        internal void SetLevelUpStateAndUpdateStatus()
        {
            m_StateController.ChangeState(m_StateController.m_LevelUpState);
            // The level is raised before the status is rebuilt, so the new attribute set includes
            // the extra level modifier.
            m_UnitInfo.LevelUp();
            UpdateStatuts();
        }

        internal void ClearTalentsModifiers()
        {
            int count = m_UnitInfo.m_TalentsSet.Count;
            for (int i = 0; i < count; i++)
            {
                if (m_UnitInfo.m_TalentsSet[i].m_Aquired)
                {
                    m_UnitInfo.m_TalentsSet[i].m_Data.ClearModifiers(this);
                }
            } 
        }

        internal void ApplyTalentsModifiers()
        {
            int count = m_UnitInfo.m_TalentsSet.Count;
            for (int i = 0; i < count; i++)
            {
                if (m_UnitInfo.m_TalentsSet[i].m_Aquired)
                {
                    m_UnitInfo.m_TalentsSet[i].m_Data.ApplyModifiers(this);
                }
            }
        }

        internal void UpdateTalentsModifiers(InteractionData interactionData = null)
        {
            // Sums GetModifiers from every acquired talent. When interaction data is given, each
            // talent's combat modifiers are added too. UnitInfo then adds the pilot modifier to
            // the result.
            var status = new StatusSet();
            
            int count = m_UnitInfo.m_TalentsSet.Count;
            for (int i = 0; i < count; i++)
            {
                if (m_UnitInfo.m_TalentsSet[i].m_Aquired)
                {
                    status += m_UnitInfo.m_TalentsSet[i].m_Data.GetModifiers(this);
                }
            }

            if (interactionData != null)
            {
                for (int i = 0; i < count; i++)
                {
                    if (m_UnitInfo.m_TalentsSet[i].m_Aquired)
                    {
                       
                        status += m_UnitInfo.m_TalentsSet[i].m_Data.GetCombatModifiers(interactionData);
                    }
                }
            }
            
            m_UnitInfo.SetTalentModifiers(status);
        }

        internal void GetRenderers()
        {
            m_Renderers = GetComponentsInChildren<Renderer>();
        }

        internal bool CanPerformAction(Type actionType)
        {
            // Counter-attacks and waiting are always allowed. Moving spends the free budget, and
            // any other action spends the cost budget.
            if (actionType == typeof(CounterAttackAction))
                return true;

            if (actionType == typeof(MoveAction))
                return CanPerformActionWithNoCost;

            if (actionType == typeof(WaitAction))
                return true;

            return CanPerformActionWithCost;
        }

        internal void Blink()
        {
            if (m_Renderers != null)
            {
                // Each call flips every cached renderer, so calling it twice restores the original
                // visibility.
                for (int i = 0; i < m_Renderers.Length; i++)
                {
                    m_Renderers[i].enabled = !m_Renderers[i].enabled;
                }
            }
        }

        internal bool HasTalent(Type type)
        {
            if (m_UnitInfo == null || m_UnitInfo.m_TalentsSet == null) return false;
            
            int count = m_UnitInfo.m_TalentsSet.Count;
            
            // Matches any talent in the set by exact data type, whether or not it is acquired.
            for(int i = 0; i < count; i ++)
            {
                if (m_UnitInfo != null)
                {
                    var talentData = m_UnitInfo.m_TalentsSet[i].m_Data;
                    if (talentData.GetType() == type)
                        return true;
                }
            }

            return false;
        }

        internal virtual bool CanCounterAttack(TileController tile)
        {
            if (m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent <= 0)
            {
                return false;
            }
            // Counter-attack needs reach at least equal to the Manhattan distance. For example,
            // reach 2 against a tile 3 steps away gives false.
            return m_UnitInfo.CurrentStatus.m_Reach >= m_Tile.ManhattanDistance(tile);
        }

        internal virtual bool FixedUnit
        {
            get { return false; }
        }

        internal bool HasCurrentAnimationDone()
        {
            var currentInfo = m_Animator.GetCurrentAnimatorStateInfo(0);
            var inTransition = m_Animator.IsInTransition(0);
            // Only animator layer 0 is checked; normalizedTime above 1 means the current clip has
            // played at least once through, and any transition in progress counts as not done.
            return currentInfo.normalizedTime > 1 && !inTransition;
        }

        public virtual void ShowTargetArrow()
        {
            // Arrows are only shown for units flagged as targets, and never for dead ones.
            if (m_UnitInfo.m_Target && IsAlive)
            {
                m_TargetArrow.Show();
            }
        }

        public virtual void HideTargetArrow()
        {
            if (m_UnitInfo.m_Target)
            {
                m_TargetArrow.Hide();
            }
        }
        
        public virtual void FreeTargetArrow() 
        {
            if (m_UnitInfo.m_Target && m_TargetArrow)
            {
                m_TargetArrow.FreeArrow();
            }
        }

        public virtual void SetTargetArrow(UITargetArrow arrow)
        {
            if (m_UnitInfo.m_Target)
            {
                m_TargetArrow = arrow;
            }
        }

        internal abstract void SetLocalizedName(Localize localize, TextMeshProUGUI textMesh, bool showRoleInstead = false);
    }
}
