namespace Revolution.Game.Unit
{
    using Revolution.Game.Map;
    using UnityEngine;
    using TMPro;
    using I2.Loc;

    /// <summary>
    /// TowerController and its subclasses will be managed underneath UnitManager
    /// </summary>
    /// <seealso cref="Revolution.Game.Unit.UnitController" />
    public class TowerController : UnitController
    {
        [SerializeField]
        private Renderer m_MainRenderer;

        internal override bool CanPerformAnyAction
        {
            get
            {
                // COMMENT: tower can't do anything if it has no cost actions
                if (!this.CanPerformActionWithCost)
                {
                    return false;
                }

                return this.CanPerformActionWithCost || this.CanPerformActionWithNoCost;
            }
        }

        /// <summary>
        /// Public method for receive healing
        /// </summary>
        /// <param name="amount">how much heal</param>
        internal void Repair(int amount)
        {
            base.Heal(amount);
        }

#region Properties

        internal bool IsBroken
        {
            get { return !this.IsAlive; }
        }

        internal override bool IsAuto
        {
            get { return false; }
        }

#endregion

        /// <summary>
        /// Called when unit die
        /// </summary>
        protected override void Die()
        {
            // The tile is cleared before the die state, so the dead tower no longer occupies its
            // tile.
            this.SetTile(null);

            this.FreeTargetArrow();
            this.m_StateController.ChangeState(this.m_StateController.m_DieState);

            if (this.OnUnitDie != null)
            {
                this.OnUnitDie(this);
            }
        }

        /// <summary>
        /// Does this unit have target to attack?
        /// </summary>
        internal override bool CanCounterAttack(TileController tile)
        {
            // Towers never counter-attack.
            return false;
        }

        /// <summary>
        /// Gets this type's localized name
        /// </summary>
        /// <param name="localize">Component</param>
        /// <param name="textMesh">Component</param>
        internal override void SetLocalizedName(Localize localize, TextMeshProUGUI textMesh, bool showRoleInstead = false)
        {
            if (localize)
            {
                localize.enabled = true;
                // All towers share one localized terrain name, whatever their unit info says.
                localize.SetTerm("TerrainInfo/tile_tower_name");
            }
            else
            {
                textMesh.text = this.m_UnitInfo.m_Name;
            }
        }

#region Properties

        internal override bool FixedUnit
        {
            get { return true; }
        }

        /// <summary>
        /// Gets whether this unit is a tower
        /// </summary>
        internal override bool IsTower
        {
            get { return true; }
        }

#endregion
        internal void SetupTowerRenderer(MapSpawnController spawnController)
        {
            // A null renderer means there is no replacement, so the default renderer is kept.
            Renderer newRenderer = spawnController.GetTower(this);
            if (null != newRenderer)
            {
                // The new renderer is parented before the old one is destroyed, so it takes the
                // old one's place in the hierarchy.
                newRenderer.transform.SetParent(this.m_MainRenderer.transform.parent);
                Destroy(this.m_MainRenderer.gameObject);
                this.m_MainRenderer = newRenderer;
            }
        }
    }
}
