/*
 * Auto variant whose pilot info takes the auto's attribute set on setup and after every hit, until
 * SetSecondOso switches damage to ignore the pilot. It starts disabled, so each Refresh spends its
 * actions until Enable clears the flag, marks the unit as a target and shows its arrow.
 * SetSingleAction fixes both action counts at one per refresh. Dying and ejecting replace the auto
 * behavior: ejecting only hides the pilot and never places it on a tile.
 */
namespace Revolution.Game.Unit
{
    using TortaRia.Core.GenericStateMachine;
    using Revolution.Game.Map;
    using Revolution.Game.Unit;
    using UnityEngine;

    public class OsoController : AutoController
    {
        public GameObject m_RedEyesGO;
        private bool m_Single;

        /// <summary>
        /// Gets the type of the damage.
        /// </summary>
        /// <value>
        /// The type of the damage.
        /// </value>
        public override SpecialDamageType DamageType
        {
            get { return this.m_DamageType; }
        }

        private SpecialDamageType m_DamageType;
        /// <summary>
        /// Starts true, so the unit cannot act until Enable is called.
        /// </summary>
        private bool m_IsDisabled = true;

        internal void SetSingleAction()
        {
            this.m_Single = true;
        }

        public void SetRedEyesActive(bool active)
        {
            if (this.m_RedEyesGO)
            {
                this.m_RedEyesGO.SetActive(active);
                Renderer r = this.m_RedEyesGO.GetComponent<Renderer>();
                if (r)
                {
                    // Order 1 draws the eyes above renderers left at the default order 0 in the
                    // same sorting layer.
                    r.sortingOrder = 1;
                }
            }
        }

        /// <summary>
        /// Does this unit have target to attack?
        /// </summary>
        internal override bool CanCounterAttack(TileController tile)
        {
            // A unit at zero or negative HP never counter-attacks, whatever the base checks would
            // say.
            if (this.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent <= 0)
            {
                return false;
            }

            return base.CanCounterAttack(tile);
        }

        public override void Setup(ScriptableObject data)
        {
            base.Setup(data);
            this.m_UnitInfo.m_PilotInfo.m_CurrentAttributeSet = this.m_UnitInfo.m_CurrentAttributeSet;
            this.m_DamageType = SpecialDamageType.BOTH_AUTO_AND_PILOT;
        }

        public void SetSecondOso()
        {
            this.m_UnitInfo.m_PilotInfo.ClearStatus();
            this.m_DamageType = SpecialDamageType.IGNORE_PILOT;
        }

        public void Enable()
        {
            this.m_IsDisabled = false;
            this.Refresh();
            this.m_UnitInfo.m_Target = true;
            this.ShowTargetArrow();
        }

        public void Disabled()
        {
        }

        internal override void TakeHit(DamageInformation damageInfo)
        {
            // ReallyTakeHit applies the base UnitController damage and skips AutoController's
            // branch that hits the pilot.
            this.ReallyTakeHit(damageInfo);
            if (this.m_DamageType == SpecialDamageType.BOTH_AUTO_AND_PILOT)
            {
                // Syncs the pilot's attributes after each hit. Once SetSecondOso has run, the sync
                // stops.
                this.m_UnitInfo.m_PilotInfo.m_CurrentAttributeSet = this.m_UnitInfo.m_CurrentAttributeSet;
            }
        }
        protected override void Die()
        {
            // Unlike AutoController.Die, this does not eject, and it enters the die state before
            // freeing the target arrow.
            m_StateController.ChangeState(m_StateController.m_DieState);
            FreeTargetArrow();
            if (OnUnitDie != null)
            {
                OnUnitDie(this);
            }
        }

        internal override void EjectAuto(TileController destinyTile)
        {
            this.m_Pilot.gameObject.SetActive(false);
        }

        public override void Refresh()
        {
            // base.Refresh first sets idle or tired and refreshes or consumes actions. The
            // single-action counts and the disabled check then override the result.
            base.Refresh();
            if (this.m_Single)
            {
                this.m_CostActionCount = 1;
                this.m_FreeActionCount = 1;
            }

            if (this.m_IsDisabled)
            {
                // While disabled, this runs after the counts are set, so even single-action values
                // are spent.
                this.ConsumeActionCosts();
                this.Disabled();
            }
        }
    }
}
