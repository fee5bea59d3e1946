/*
 * Routes combat selections to the right info panels: two unit inspect panels, two combat
 * interaction panels and the terrain panel. Setup must run first, because it stores the
 * CombatController and calls Init on every panel with this controller. ShowInteractions is the
 * entry point. It does nothing while the turn is disabled, and otherwise saves the InteractionData
 * and picks a view from the selection type and the list of actions. The panels then call back into
 * the team, level and action-colour lookups here, and the action colour depends on the
 * InteractionData saved by the most recent accepted ShowInteractions call.
 */
using UnityEngine;
using Revolution.Game.Unit;
using Revolution.Game.Map;
using UnityEngine.SceneManagement;
using Revolution.Game.GameMenu;

namespace Revolution.Game.UI
{
    public class CombatUIController : MonoBehaviour
    {

        [Header("Inspect Simple Info")]
        [SerializeField] TerrainInfoUI m_TerrainInfoUI;
        [SerializeField] UnitInspectUI m_InspectAllyInfoUI;
        [SerializeField] UnitInspectUI m_InspectEnemyInfoUI;

        [Space]

        [Header("Inspect Combat Info")]
        [SerializeField] UnitInspectUI m_InteractAllyInfoUI;
        [SerializeField] UnitInspectUI m_InteractEnemyInfoUI;

        [Header("Team Base Background Sprites")]
        public Sprite m_BgBaseMercenaries;
        public Sprite m_BgBaseRepublic;
        public Sprite m_BgBaseMountain;
        public Sprite m_BgBaseSovereigns;

        [Header("Team Detail Background Sprites")]
        public Sprite m_BgDetailMercenaries;
        public Sprite m_BgDetailRepublic;
        public Sprite m_BgDetailMountain;
        public Sprite m_BgDetailSovereigns;

        [Header("Team Interaction Background Sprites")]
        public Sprite m_BgInteractionMercenaries;
        public Sprite m_BgInteractionRepublic;
        public Sprite m_BgInteractionMountain;
        public Sprite m_BgInteractionSovereigns;

        [Header("Unit Level Sprites")]
        public Sprite[] m_LevelSprites;

        [Header("Team Background Color")]
        public Color m_BgMercenaries;
        public Color m_BgRepublic;
        public Color m_BgMountain;
        public Color m_BgSovereigns;


        [Header("Action Color")]
        [SerializeField]
        public Color m_AttackColor;
        [SerializeField]
        public Color m_HealColor;
        [SerializeField]
        public Color m_RepairColor;
        [SerializeField]
        public Color m_JoinInColor;
        [SerializeField]
        public Color m_EjectColor;
        [SerializeField]
        public Color m_MoveColor;
        [SerializeField]
        public Color m_WaitColor;
        [SerializeField]
        public Color m_CancelColor;

        public string m_DefaultSecondaryTerm;

        [Space]

        [Header("Actions")]
        [SerializeField] GameObject m_InteractionInfo;

        /// <summary>
        /// The tile whose terrain info is on screen. ShowTileInfo compares against it to toggle the
        /// panel, and UnselectTile clears it.
        /// </summary>
        TileController m_CurrentTileController;

        /// <summary>
        /// Saved by ShowInteractions before it dispatches, and read only by
        /// GetBackgroundActionColor to match action types.
        /// </summary>
        InteractionData m_InteractionData;

        BackgroundActionInfoComponent m_BackgroundActionInfoComponent;
        public UISFXTrigger m_sfxTrigger;

        CombatController m_CombatController;
        /// <summary>
        /// Levels are 1-based: level 1 returns m_LevelSprites[0], so level must lie between 1 and
        /// the array length.
        /// </summary>
        public Sprite GetLevelSprite(int level)
        {
            return m_LevelSprites[level - 1];
        }

        /// <summary>
        /// Order matters here: the controller is stored before the panels are initialised. The
        /// background action component is searched for even in inactive children.
        /// </summary>
        public void Setup(CombatController combatController, Scene defaultScene)
        {
            m_CombatController = combatController;
            SetUnitInfoUI();
            m_BackgroundActionInfoComponent = GetComponentInChildren<BackgroundActionInfoComponent>(true);
            m_BackgroundActionInfoComponent.Init(this);
        }

        private void SetUnitInfoUI()
        {
            m_InspectAllyInfoUI.Init(this);
            m_InspectEnemyInfoUI.Init(this);
            m_InteractAllyInfoUI.Init(this);
            m_InteractEnemyInfoUI.Init(this);
            m_TerrainInfoUI.Init(this);
        }

        internal void UnselectTile()
        {
            m_CurrentTileController = null;
            m_TerrainInfoUI.Hide();
        }

        internal void ClearAll()
        {
            UnselectUnits();
            UnselectTile();
        }

        /// <summary>
        /// The three named teams are matched by ordinal, case-insensitive comparison, so a value
        /// that differs from GameConstants.m_Republic only in letter case still matches. Any other
        /// string falls through to the Sovereigns colour. A null strTeam throws, since Equals is
        /// called on it.
        /// </summary>
        public Color GetColorTeam(string strTeam)
        {
            if (strTeam.Equals(GameConstants.m_Mercenaries, System.StringComparison.OrdinalIgnoreCase))
                return m_BgMercenaries;
            if (strTeam.Equals(GameConstants.m_Republic, System.StringComparison.OrdinalIgnoreCase))
                return m_BgRepublic;
            if (strTeam.Equals(GameConstants.m_Mountain, System.StringComparison.OrdinalIgnoreCase))
                return m_BgMountain;
            return m_BgSovereigns;
        }
        /// <summary>
        /// Uses the same matching and fallback as GetColorTeam, over the detail backgrounds. The
        /// interaction and base lookups below follow the same pattern.
        /// </summary>
        public Sprite GetDetailSprite(string strTeam)
        {
            if (strTeam.Equals(GameConstants.m_Mercenaries, System.StringComparison.OrdinalIgnoreCase))
                return m_BgDetailMercenaries;
            if (strTeam.Equals(GameConstants.m_Republic, System.StringComparison.OrdinalIgnoreCase))
                return m_BgDetailRepublic;
            if (strTeam.Equals(GameConstants.m_Mountain, System.StringComparison.OrdinalIgnoreCase))
                return m_BgDetailMountain;
            return m_BgDetailSovereigns;
        }
        public Sprite GetInteractionSprite(string strTeam)
        {
            if (strTeam.Equals(GameConstants.m_Mercenaries, System.StringComparison.OrdinalIgnoreCase))
                return m_BgInteractionMercenaries;
            if (strTeam.Equals(GameConstants.m_Republic, System.StringComparison.OrdinalIgnoreCase))
                return m_BgInteractionRepublic;
            if (strTeam.Equals(GameConstants.m_Mountain, System.StringComparison.OrdinalIgnoreCase))
                return m_BgInteractionMountain;
            return m_BgInteractionSovereigns;
        }

        public Sprite GetBaseSprite(string strTeam)
        {
            if (strTeam.Equals(GameConstants.m_Mercenaries, System.StringComparison.OrdinalIgnoreCase))
                return m_BgBaseMercenaries;
            if (strTeam.Equals(GameConstants.m_Republic, System.StringComparison.OrdinalIgnoreCase))
                return m_BgBaseRepublic;
            if (strTeam.Equals(GameConstants.m_Mountain, System.StringComparison.OrdinalIgnoreCase))
                return m_BgBaseMountain;
            return m_BgBaseSovereigns;
        }

        //INSPECT
        public void UnselectUnits()
        {
            m_InspectAllyInfoUI.Hide();
            m_InspectEnemyInfoUI.Hide();
            m_InteractEnemyInfoUI.Hide();
            m_InteractAllyInfoUI.Hide();
        }

        /// <summary>
        /// The tile selection is cleared first, so terrain info and unit info are not shown
        /// together. Enable runs before Show or Hide. With a null unit the panel ends up hidden,
        /// and the select sound plays only when a unit is shown.
        /// </summary>
        private void SelectUnit(UnitInspectUI info, UnitController unit, InteractionData data)
        {
            UnselectTile();
            info.Enable();
            if (unit != null)
            {
                info.Show(unit, data);
                m_sfxTrigger.TriggerSelectUnit();
            }
            else
            {
                info.Hide();
            }
        }

        /// <summary>
        /// The performer takes priority. The receiver's unit counts as an enemy only if the tile
        /// holds a unit different from the performer. For example, with no performer and unit X on
        /// the receiver tile, the enemy panel shows X with null data. If the performer is also the
        /// unit on the receiver tile, only the ally panel shows.
        /// </summary>
        private void ShowUnitInfo(InteractionData interactionData)
        {
            UnselectUnits();
            bool isAlly = false;
            UnitController allyUnit = interactionData.m_Performer;
            if (allyUnit != null)
            {
                isAlly = true;
            }
            var tileEnemyController = interactionData.m_Receiver;
            bool isEnemy = false;
            if (tileEnemyController != null && tileEnemyController.m_UnitInTile != null && allyUnit != tileEnemyController.m_UnitInTile)
            {
                isEnemy = true;
            }

            if (isAlly)
            {
                SelectUnit(m_InspectAllyInfoUI, allyUnit, interactionData);
            }
            else if (isEnemy && tileEnemyController != null)
            {
                SelectUnit(m_InspectEnemyInfoUI, tileEnemyController.m_UnitInTile, null);
            }
        }

        /// <summary>
        /// Takes the receiver tile, or else the clicked interactable if it is a TileController.
        /// Selecting the tile already shown hides it: click A shows A, click A again hides it,
        /// click B then shows B. A null tile that differs from the current one is stored but
        /// nothing is shown.
        /// </summary>
        private void ShowTileInfo(InteractionData data)
        {
            TileController tileController = data.m_Receiver;
            if (tileController == null)
                tileController = data.m_CurrentClickedInteractable as TileController;
            bool isTileSelected = m_CurrentTileController != tileController;
            if (isTileSelected)
            {
                m_CurrentTileController = tileController;
                if (tileController != null)
                {
                    m_TerrainInfoUI.Show(tileController, data);
                }
            }
            else
            {
                UnselectTile();
            }
        }

        /// <summary>
        /// ClearAll runs first, so only the performer's card and the terrain panel's action buttons
        /// stay visible.
        /// </summary>
        private void ShowUnitRange(InteractionData interactionData)
        {
            ClearAll();
            m_InspectAllyInfoUI.Show(interactionData.m_Performer, interactionData);
            m_TerrainInfoUI.ShowUnitRange(interactionData);
        }

        /// <summary>
        /// Shows the receiver tile's stats together with the single Move or Eject button, and plays
        /// the move-tile sound.
        /// </summary>
        private void ShowInteractionTile(InteractionData interactionData)
        {
            ClearAll();
            m_InspectAllyInfoUI.Show(interactionData.m_Performer, interactionData);
            m_TerrainInfoUI.Show(interactionData.m_Receiver, interactionData);
            m_TerrainInfoUI.ShowUnitTileInteraction(interactionData);
            m_sfxTrigger.TriggerSelectMoveTile();
        }

        /// <summary>
        /// ClearAll also hides the terrain panel, leaving only the combat pair. The enemy side is
        /// filled only when the receiver tile holds a unit.
        /// </summary>
        private void ShowInteractionInfo(InteractionData interactionData)
        {
            ClearAll();
            m_InteractionInfo.SetActive(true);
            m_InspectAllyInfoUI.Hide();
            m_InteractAllyInfoUI.Show(interactionData.m_Performer, interactionData);
            if (interactionData.m_Receiver != null && interactionData.m_Receiver.m_UnitInTile)
            {
                m_InteractEnemyInfoUI.Show(interactionData.m_Receiver.m_UnitInTile, interactionData);
            }
        }

        /// <summary>
        /// Leaves the unit inspect panels as they are.
        /// </summary>
        public void ClearUnitActions()
        {
            m_InteractionInfo.SetActive(false);
            m_TerrainInfoUI.Hide();
        }

        /// <summary>
        /// Interaction with a single action: Wait shows the range view, while Move or Eject shows
        /// the tile view. Any other interaction shows the combat pair only if IsInteraction passes;
        /// otherwise the panels are left unchanged. TileInfo toggles the tile view when there are
        /// no actions and shows the range view when there are. UnitInfo acts only when there are no
        /// actions.
        /// </summary>
        public void ShowInteractions(ref InteractionData interactionData, SelectionType type)
        {
            if (!m_CombatController.IsTurnEnabled)
                return;
            // The data is stored before the switch, so even cases that end up showing nothing
            // change what GetBackgroundActionColor compares against.
            m_InteractionData = interactionData;
            switch (type)
            {
                case SelectionType.UnitRange:
                    {
                        ShowUnitRange(interactionData);
                        break;
                    }
                case SelectionType.Interaction:
                    {
                        if (interactionData.m_Actions.Count == 1 && interactionData.HasWait())
                        {
                            ShowUnitRange(interactionData);
                        }

                        else if (interactionData.m_Actions.Count == 1 && interactionData.HasMove())
                        {
                            ShowInteractionTile(interactionData);
                        }

                        else if (interactionData.m_Actions.Count == 1 && interactionData.HasEject())
                        {
                            ShowInteractionTile(interactionData);
                        }
                        else
                        {
                            if (IsInteraction(interactionData))
                            {
                                ShowInteractionInfo(interactionData);
                            }
                        }
                        break;
                    }
                case SelectionType.TileInfo:
                    {
                        if (interactionData.m_Actions.Count == 0)
                        {
                            ShowTileInfo(interactionData);
                        }
                        else
                        {
                            ShowUnitRange(interactionData);
                        }
                        break;
                    }
                case SelectionType.UnitInfo:
                    {
                        if (interactionData.m_Actions.Count == 0)
                        {
                            ShowUnitInfo(interactionData);
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Needs a heal, attack, repair or join-in action, a performer, and a receiver tile holding
        /// a unit. For example, an attack aimed at an empty tile returns false.
        /// </summary>
        private bool IsInteraction(InteractionData interactionData)
        {
            bool isInteraction = interactionData.HasHeal() || interactionData.HasAttack() || interactionData.HasRepair() || interactionData.HasJoinIn();
            isInteraction = isInteraction && interactionData.m_Performer != null && interactionData.m_Receiver != null && interactionData.m_Receiver.m_UnitInTile;
            return isInteraction;
        }

        /// <summary>
        /// Checks the types in a fixed order, and the first match wins. A type that matches none of
        /// them returns black.
        /// </summary>
        public Color GetBackgroundActionColor(System.Type type)
        {
            var data = m_InteractionData;
            if (type == data.m_AttackType)
                return m_AttackColor;
            if (type == data.m_HealType)
                return m_HealColor;
            if (type == data.m_JoinInType)
                return m_JoinInColor;
            if (type == data.m_RepairType)
                return m_RepairColor;
            if (type == data.m_EjectType)
                return m_EjectColor;
            if (type == data.m_MoveType)
                return m_MoveColor;
            if (type == data.m_WaitType)
                return m_WaitColor;
            if (type == data.m_CancelType)
                return m_CancelColor;
            return Color.black;
        }
    }
}
