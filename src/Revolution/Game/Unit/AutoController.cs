namespace Revolution.Game.Unit
{
    using System.Linq;
    using TortaRia.Core;
    using TortaRia.Core.GenericStateMachine;
    using TortaRia.Core.Messaging;
    using TortaRia.Core.Messaging.EventSystem;
    using I2.Loc;
    using Revolution.Game.Map;
    using Revolution.Game.Messaging;
    using Revolution.Game.UI;
    using TMPro;
    using UnityEngine;

    /// <summary>
    /// AutoController and their subclasses will be managed underneath UnitManager
    /// </summary>
    public class AutoController : UnitController
    {
        /// <summary>
        /// Pilot is responsible for doing something (Actions/Attributes/Statuses)
        /// </summary>
        internal UnitController m_Pilot;

        /// <summary>
        /// Alignment this unit held before a pilot took it over; set and read outside this file.
        /// </summary>
        internal Alignment m_PreviousAlignment;

        /// <summary>
        /// A reference to its empty arrow, which the player will see
        /// </summary>
        internal UIEmptyAutoArrow m_EmptyAutoArrow;

        /// <summary>
        /// Always called by UnityEngine when the GameObject is initialized
        /// </summary>
        protected override void Start()
        {
            base.Start();
            // An auto starts with no actions, so an empty vehicle cannot act until a pilot joins
            // and actions are restored.
            this.ConsumeActionCosts();
        }

        /// <summary>
        /// With no pilot both action checks below are false, so an empty auto never reports an
        /// available action.
        /// </summary>
        internal override bool CanPerformAnyAction
        {
            get
            {
                // Rule: auto can't do anything if it has no cost actions or have no pilot
                if (!this.CanPerformActionWithCost)
                {
                    return false;
                }

                // This only runs once a cost action is available, so the free-action check never
                // changes the result here.
                return this.CanPerformActionWithCost || this.CanPerformActionWithNoCost;
            }
        }

        // Rule: cost actions only spent when pilot exists
        internal override bool CanPerformActionWithCost
        {
            get { return this.m_CostActionCount > 0 && this.m_Pilot != null; }
        }

        // Rule: no-cost actions only spent when pilot exists
        internal override bool CanPerformActionWithNoCost
        {
            get { return this.m_FreeActionCount > 0 && this.m_Pilot != null; }
        }

        public override void Clear()
        {
            base.Clear();
            // Clears the pilot reference only; the pilot object itself stays inactive and is not
            // ejected.
            this.m_Pilot = null;
        }

        /// <summary>
        /// Join a pilot in auto
        /// </summary>
        /// <param name="pilot">pilot</param>
        internal void JoinIn(HumanController pilot)
        {
            // The pilot is set up before the arrow is freed, so the alignment and tag are already
            // those of the pilot when the arrow goes.
            this.SetupPilotOnAuto(pilot);
            this.m_EmptyAutoArrow.FreeArrow();
            // The field is nulled, so a second join would hit a null arrow; a pilot can join only
            // an auto that still has its empty arrow.
            this.m_EmptyAutoArrow = null;

            Singleton<MessagingManager>.Instance.DispatchEvent("GamePlay", CombatEvent.AUTO_JOIN, new SimpleEvent());
            if (pilot.OnPilotJoinAuto != null)
            {
                pilot.OnPilotJoinAuto(pilot, this);
                // The target arrow is updated only when a join callback is registered; otherwise
                // it keeps its previous state.
                if (this.m_UnitInfo.m_Target)
                {
                    // An allied pilot hides the target arrow; any other pilot shows it, and
                    // ShowTargetArrow still hides it unless the auto is an enemy of ALLY.
                    if (pilot.IsAlly(Alignment.ALLY))
                    {
                        this.HideTargetArrow();
                    }
                    else
                    {
                        this.ShowTargetArrow();
                    }
                }
            }
        }

        /// <summary>
        /// Overload the current NPC controller object with the HeroController object pilot
        /// </summary>
        /// <param name="pilot">pilot</param>
        internal void SetupPilotOnAuto(HumanController pilot)
        {
            this.m_Pilot = pilot;
            this.m_Pilot.SetTile(this.m_Tile);
            // The pilot is put in the tired state and deactivated, so it cannot act or be seen
            // while it is inside.
            this.m_Pilot.m_StateController.SetState(this.m_Pilot.m_StateController.m_TiredState);
            this.m_Pilot.gameObject.SetActive(false);

            // Setting the tile again after the pilot's SetTile leaves the auto as the unit
            // registered on the shared tile.
            this.SetTile(this.m_Tile);

            this.gameObject.tag = this.m_Pilot.gameObject.tag;
            this.m_UnitInfo.m_PilotInfo = this.m_Pilot.m_UnitInfo;
            
            // The auto takes the pilot's side, so ally and enemy checks on the auto follow whoever
            // is driving it.
            this.m_UnitInfo.m_Alignment = this.m_Pilot.m_UnitInfo.m_Alignment;

            // Perform-start callbacks for the auto's animations are routed to the pilot's handler.
            this.m_StateController.OnPerformStart = this.m_Pilot.m_StateController.OnPerformStart;

            // Actions stay spent on joining; they come back only through Refresh when the auto is
            // occupied.
            this.ConsumeActionCosts();
        }

        /// <summary>
        /// Eject the pilot from the auto to use in other auto
        /// </summary>
        /// <param name="destinyTile">the destiny tile to place the pilot</param>
        internal virtual void EjectAuto(TileController destinyTile)
        {
            // With no pilot nothing happens, so Die and TakeHit can call this on an empty auto.
            if (this.m_Pilot == null)
            {
                return;
            }

            InteractionData interactionData = new InteractionData();
            interactionData.m_Performer = this.m_Pilot;
            interactionData.m_Receiver = this.m_Tile;

            // Reset alignment
            this.m_Pilot.m_UnitInfo.m_Alignment = this.m_UnitInfo.m_Alignment;

            // SIDE: Make pilot visible
            this.m_Pilot.gameObject.SetActive(true);

            // A dead pilot keeps the auto on the tile, re-registered before the eject event is
            // sent.
            if (!this.m_Pilot.IsAlive)
            {
                this.SetTile(m_Tile);
            }

            Singleton<MessagingManager>.Instance.DispatchEvent("GamePlay", CombatEvent.AUTO_EJECT, new SimpleEvent(interactionData));

            // The pilot moves only after the event, so listeners get the pilot still on the auto's
            // tile.
            this.m_Pilot.SetTile(destinyTile);
            // A pilot that leaves has no actions left this turn.
            this.m_Pilot.ConsumeActionCosts();
            this.m_Pilot = null;

            // A broken auto does not re-register, so the pilot's SetTile is the last one on the
            // tile.
            if (this.IsAlive)
            {
                this.SetTile(this.m_Tile);
            }

            this.m_UnitInfo.m_PilotInfo = null;

            this.HideTargetArrow();
            this.ConsumeActionCosts();
        }

        /// <summary>
        /// Public method for receive healing
        /// </summary>
        /// <param name="amount">how much heal</param>
        internal void Repair(int amount)
        {
            base.Heal(amount);
        }

        /// <summary>
        /// If is occupied is Idle if isn't a tired state
        /// </summary>
        public override void Refresh()
        {
            // An occupied auto gets its actions back at refresh; an empty one stays tired with no
            // actions.
            if (this.IsOccupied)
            {
                this.m_StateController.SetState(this.m_StateController.m_IdleState);
                this.RefreshActionCosts();
            }
            else
            {
                this.m_StateController.SetState(this.m_StateController.m_TiredState);
                this.ConsumeActionCosts();
            }
        }

#region Properties
        /// <summary>
        /// Gets a value indicating whether is broken
        /// </summary>
        public bool IsBroken
        {
            get { return !this.IsAlive; }
        }

        /// <summary>
        /// Gets a value indicating whether is occupied by pilot
        /// </summary>
        public override bool IsOccupied
        {
            get { return this.m_Pilot != null; }
        }

        internal override bool IsAuto
        {
            get { return true; }
        }

        internal override bool IsTower
        {
            get { return false; }
        }
#endregion

        /// <summary>
        /// Called when unit die
        /// </summary>
        protected override void Die()
        {
            // Ejecting first puts the pilot back out before the auto enters its die state.
            this.EjectAuto(this.m_Tile); // COMMENT: if pilot is empty does nothing
            this.FreeTargetArrow();
            this.m_StateController.ChangeState(this.m_StateController.m_DieState);
            if (this.OnUnitDie != null)
            {
                this.OnUnitDie(this);
            }
        }

        /// <summary>
        /// Processes incoming attack damage by pilot or auto
        /// </summary>
        /// <param name="damageInfo">damage information</param>
        internal override void TakeHit(DamageInformation damageInfo)
        {
            if (damageInfo.m_HitPilot)
            {
                // Damage aimed at the pilot goes to the pilot's own controller; the auto's HP is
                // untouched.
                this.m_UnitInfo.m_PilotInfo.m_Controller.TakeHit(damageInfo);
                // A pilot with under 1 HP is pushed out, so the eject events also fire when a
                // pilot is killed.
                if (this.m_UnitInfo.m_PilotInfo.m_CurrentAttributeSet.m_HpCurrent < 1)
                {
                    // NOTE: Use eject to threat all events auto eject
                    this.EjectAuto(this.m_Tile);
                }
            }
            else
            {
                base.TakeHit(damageInfo);
            }
        }

        /// <summary>
        /// Bypasses the pilot routing in TakeHit and always damages the auto itself.
        /// </summary>
        internal void ReallyTakeHit(DamageInformation damageInfo)
        {
            base.TakeHit(damageInfo);
        }

        public void ImportConfig(AutoController auto)
        {
            // The attribute set is assigned by reference, so both autos may then share one set.
            this.m_UnitInfo.m_CurrentAttributeSet = auto.m_UnitInfo.m_CurrentAttributeSet;
            this.m_UnitInfo.m_Alignment = auto.m_UnitInfo.m_Alignment;
        }

        internal override void SetLocalizedName(Localize localize, TextMeshProUGUI textMesh, bool showRoleInstead = false)
        {
            if (localize)
            {
                localize.enabled = true;
                // The term is built from the role name, e.g. a role named "tank" looks up
                // "UnitInfo/unit_type_tank".
                localize.SetTerm("UnitInfo/unit_type_" + this.m_UnitInfo.m_RoleName);
            }
            else
            {
                textMesh.text = this.m_UnitInfo.m_Name;
            }
        }

        /// <summary>
        /// Show empty auto arrow
        /// </summary>
        internal void ShowEmptyIndicator()
        {
            this.m_EmptyAutoArrow.Show();
        }

        /// <summary>
        /// Hide empty auto arrow
        /// </summary>
        internal void HideEmptyIndicator()
        {
            // The arrow is null after a pilot joins, so it is checked here; ShowEmptyIndicator
            // expects it to be set.
            if (this.m_EmptyAutoArrow)
            {
                this.m_EmptyAutoArrow.Hide();
            }
        }

        public override void ShowTargetArrow()
        {
            // The arrow shows only on an occupied auto that is an enemy of ALLY; in all other
            // cases it is hidden.
            if (this.m_Pilot != null && this.IsEnemy(Alignment.ALLY))
            {
                base.ShowTargetArrow();
            }
            else
            {
                this.HideTargetArrow();
            }
        }
        public void PilotGainXp(int xp)
        {
            if (m_Pilot != null)
            {
                // Only a live pilot is moved to the auto's position before it gains XP.
                if (m_Pilot.IsAlive)
                {
                    // Syncronize movement with auto
                    m_Pilot.transform.position = transform.position;
                }

                m_Pilot.GainXp(xp);
            }
        }
    }
}
