/*
 * Runs one combat mission from scene load to the result screen: it finds the scene controllers,
 * builds the player and AI teams, a turn state machine and an input handler, then answers combat
 * messages and HUD, dialog and turn events. One shared InteractionData carries the selected
 * performer, the target tile, the path and the queued action types between input handling, the
 * teams, the map and the combat UI. IsTurnEnabled gates player input and is switched off while
 * actions, dialogs and turn transitions play. A finished action either chains the next queued
 * action or waits for the unit's animation, checks the goals and then ends the unit or the team
 * turn. The win or loss is recorded into MissionInfo and PlayerInfo, rewards and achievements are
 * handed out, and everything is saved before leaving to mission selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TortaRia.Core;
using TortaRia.Core.Messaging;
using TortaRia.Core.Messaging.EventSystem;
using Revolution.Core;
using Revolution.Game.Dialog;
using Revolution.Game.GameCombat.Turns;
using Revolution.Game.Info;
using Revolution.Game.Messaging;
using Revolution.Game.Team;
using Revolution.Game.UI;
using Revolution.Game.Unit;
using Revolution.Game.Map;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
#pragma warning disable 649

namespace Revolution.Game.GameMenu
{
    /// <inheritdoc />
    /// <summary>
    /// The main state for game combat.
    /// </summary>
    public class CombatController : GameStateController
    {
        /// <summary>
        /// Channel name used for every combat event this controller registers, unregisters and
        /// dispatches, so handlers and dispatchers must use the same string.
        /// </summary>
        private const string TAG = "GamePlay";

        internal PlayerInfo PlayerInfo { get; private set; }

        public AIController EnemyTeam { get { return m_AIController; } }
        public PlayerController PlayerTeam { get { return m_PlayerController; } }
        public TeamController CurrentTeam { get { return m_CurrentTeam; } }

        public MissionInfo Mission { get { return m_MissionInfo; } }

        /// <summary>
        /// Gates player input: drag and tap handling return early while it is false. It is cleared
        /// while actions run, during dialogs and during turn changes.
        /// </summary>
        public bool IsTurnEnabled
        {
            get
            {
                return m_IsTurnEnabled;
            }
            set
            {
                m_IsTurnEnabled = value;
            }
        }

        #region VARIABLES

        #region LEVEL SETTINGS

        [SerializeField]
        private GameObject m_OsoStatue;

        /// <summary>
        /// Value written to Time.timeScale by FastenTurn to run turns four times faster.
        /// PassToNextTurn sets the scale back to 1 at every turn change.
        /// </summary>
        private const float ENEMY_TURN_MAX_SPEED = 4f;
        #endregion

        #region STATE MACHINE and MANAGERS

        protected Turn m_Turn;
        protected InputHandler m_InputHandler;
        protected AIController m_AIController;
        protected PlayerController m_PlayerController;
        protected TeamController m_CurrentTeam;

        protected MissionInfo m_MissionInfo;
        private Scene m_MainScene;

        /// <summary>
        /// Single selection record shared with both teams and the combat UI; handlers replace or
        /// clear its contents rather than building new records per click, except OnUnitInteraction,
        /// which takes the instance carried by the event.
        /// </summary>
        internal InteractionData m_InteractionData;
        internal MapController m_MapController;
        internal MapSpawnController m_MapSpawnController;
        internal CameraController m_CameraController;
        internal Revolution.UI.GameCombat.CombatHUDController m_CombatHUD;
        internal CombatUIController m_CombatUIController;
        internal Revolution.Game.Mission.GoalController m_GoalController;

        #endregion

        #region ACTION AND BATTLE

        /// <summary>
        /// Raised synchronously at the end of Init, before the delayed camera and HUD callback has
        /// run.
        /// </summary>
        public event Action OnInitFinished;
        /// <summary>
        /// When assigned, the battle-start routine hands control to this callback instead of
        /// starting turns itself; turns then begin later through EnableCombatActions or
        /// ReturnToMission.
        /// </summary>
        public Action OnBattleBegin;
        /// <summary>
        /// When assigned, the first detected win calls this once instead of showing the result; the
        /// next turn change after EnableCombatActions then shows the result.
        /// </summary>
        public Action OnBlatteWin;
        public Action<UnitController> OnUnitDie;

        /// <summary>
        /// Game action of the last allied performer, kept from OnActionPerformed until
        /// OnUnitInteractionFinished awards its XP and clears it.
        /// </summary>
        protected GameActions.GameAction m_GameAction;

        protected bool m_IsTurnEnabled;
        /// <summary>
        /// True once the turn sequence has been started (or handed to OnBattleBegin's later path);
        /// EnableCombatActions uses it to decide between starting the battle and resuming after a
        /// dialog.
        /// </summary>
        protected bool m_BattleStated;
        /// <summary>
        /// Set to true when the win path no longer needs the OnBlatteWin detour, so the next check
        /// of a win goes straight to the result screen.
        /// </summary>
        protected bool m_BattleWon;

        #endregion

        #region CACHE

        /// <summary>
        /// Yield instructions are created once and reused, so the coroutines do not allocate a new
        /// wait object on each yield.
        /// </summary>
        protected WaitForSeconds m_WaitForBattleCR = new WaitForSeconds(.75f);
        protected WaitForEndOfFrame m_WaitForEndOfFrame = new WaitForEndOfFrame();
        protected WaitForSeconds m_WaitForHeightSeconds = new WaitForSeconds(0.8f);
        protected WaitForSeconds m_WaitForMissionDescription = new WaitForSeconds(1.5f);
        protected WaitForSeconds m_WaitForTurnMessage = new WaitForSeconds(2f);
        protected WaitForSeconds m_WaitForZeroDotThreeSeconds = new WaitForSeconds(0.3f);
        protected WaitForSeconds m_WaitForNextTurn = new WaitForSeconds(0.5f);

        #endregion

        #region ACHIEVMENT

        /// <summary>
        /// Counts JOIN_IN_ACION events during this mission; it is reset in Init and checked when
        /// achievements are handed out after a win.
        /// </summary>
        private int m_JoinInCount;

        #endregion

        #region CHEAT

        private CombatCheat m_CombatCheat;

        #endregion

        #endregion

        #region SETUP

        /// <summary>
        /// Order matters here: GetData must fill m_MissionInfo and PlayerInfo before the map,
        /// player team and camera setup read them, and m_InteractionData must exist before both
        /// teams are initialised with it. The player team is set as the current team so that the
        /// first turn change switches correctly.
        /// </summary>
        internal override void Init()
        {
            base.Init();
            Camera.main.enabled = false;
            m_IsTurnEnabled = false;
            m_InteractionData = new InteractionData();
            m_MapController = FindObjectOfType<MapController>();
            m_CameraController = FindObjectOfType<CameraController>();
            m_CombatUIController = FindObjectOfType<CombatUIController>();
            m_CombatHUD = FindObjectOfType<Revolution.UI.GameCombat.CombatHUDController>();
            m_MapSpawnController = FindObjectOfType<MapSpawnController>();

            m_JoinInCount = 0;
            GetData();
            m_MapController.Init(GameManager.Instance.m_MapDisplayMaterials);
            m_CombatCheat = new CombatCheat();
            m_CombatCheat.Init(this);
            m_MapSpawnController.Init();
            m_CameraController.Init(this);
            SetupInput();
            SetupTurn();
            m_CombatHUD.Setup(this);
            m_CombatHUD.HideUIMenuAndPassTurnButton();
            // Clears a static list kept by TeamController before the teams are built, so entries
            // from an earlier combat do not carry over.
            TeamController.ClearAutoList();
            SetupPlayerTeam();
            SetupAITeam();
            m_CurrentTeam = m_PlayerController;
            m_GoalController = new Revolution.Game.Mission.GoalController();
            m_GoalController.Init(this);
            InitConditionalTriggers();

            GameManager.Instance.Analytics.ReportScreen("game_play");

            // The coroutine sets up camera and combat UI immediately, then waits 0.1 s before this
            // callback starts music, the opening camera path and the battle-start HUD.
            StartCoroutine(SetupCameraAndCombatUIController(() =>
            {
                PlayCombatMusic();
                // Retake missions skip the opening camera path and remove m_OsoStatue if it is
                // present; first plays run DoInitialPath and show the battle start when it ends.
                if (IsRetakeMission)
                {
                    if (m_OsoStatue)
                        Destroy(m_OsoStatue);
                    ShowHUDBattleStart();
                }
                else
                {
                    m_CameraController.DoInitialPath(ShowHUDBattleStart);
                }
                GameManager.Instance.HideLoading();
                m_CombatHUD.SetCamera();
            }));

            if (OnInitFinished != null)
                OnInitFinished();
        }

        /// <summary>
        /// Initialises every OnMissionGainedConditionalTriggerFork attached to this same
        /// GameObject; components on other objects are not touched.
        /// </summary>
        private void InitConditionalTriggers()
        {
            var cts = GetComponents<OnMissionGainedConditionalTriggerFork>();
            foreach (var item in cts)
            {
                item.Init();
            }
        }

        public void MoveCameraToUnit(TileController currentTile)
        {
            if (m_CameraController != null)
            {
                m_CameraController.MoveTo(currentTile);
            }
        }

        /// <summary>
        /// Select the next player unit you can actually use
        /// </summary>
        public void PlayerSelectNextUnit()
        {
            // Selection only runs during the player's turn, so calls made during the AI turn do
            // nothing.
            if (m_CurrentTeam == m_PlayerController)
            {
                SelectCurrentPlayerUnit();
            }
        }

        /// <summary>
        /// Clears the old selection, lets the player team pick its next usable unit into
        /// m_InteractionData, then focuses the camera on it. The unit info panel opens only when
        /// that unit can still take an action with no cost.
        /// </summary>
        private void SelectCurrentPlayerUnit()
        {
            var canSelectUnit = m_PlayerController.CanSelectUnit;
            if (canSelectUnit)
            {
                ClearInteractionDataAndMapSelection();
                m_PlayerController.SelectNewUnit(m_InteractionData);
                UnitController unit = m_InteractionData.m_Performer;
                if (unit)
                {
                    unit.HideTargetArrow();
                    m_CameraController.MoveTo(unit.m_Tile);
                    if (unit.CanPerformActionWithNoCost)
                        m_CombatUIController.ShowInteractions(ref m_InteractionData, SelectionType.UnitInfo);
                }
            }
        }

        /// <summary>
        /// Unlocks encyclopedia entries by mission, only in phase 1: mission IDs 0, 1, 2, 3, 4 and
        /// 7 each unlock a fixed set, and any other ID unlocks nothing. It runs at the end of the
        /// battle-start routine, so each play of these missions reports the unlocks again.
        /// </summary>
        private void TriggerEncyclopedia()
        {
            if (m_MissionInfo.m_Data.m_PhaseId == 1)
            {
                if (m_MissionInfo.m_Data.m_MissionID == 0)
                {
                    GameManager.Instance.EncyclopediaManager.UnlockEncyclopediaEntry(EncyclopediaManager.Entries.MoveUnits);
                    GameManager.Instance.EncyclopediaManager.UnlockEncyclopediaEntry(EncyclopediaManager.Entries.Attacking);
                    GameManager.Instance.EncyclopediaManager.UnlockEncyclopediaEntry(EncyclopediaManager.Entries.PilotingAutos);
                    GameManager.Instance.EncyclopediaManager.UnlockEncyclopediaEntry(EncyclopediaManager.Entries.GuideButtons);
                }
                else if (m_MissionInfo.m_Data.m_MissionID == 1)
                {
                    GameManager.Instance.EncyclopediaManager.UnlockEncyclopediaEntry(EncyclopediaManager.Entries.Targets);
                    GameManager.Instance.EncyclopediaManager.UnlockEncyclopediaEntry(EncyclopediaManager.Entries.Towers);
                    GameManager.Instance.EncyclopediaManager.UnlockEncyclopediaEntry(EncyclopediaManager.Entries.AttackingAutoPilot);
                }
                else if (m_MissionInfo.m_Data.m_MissionID == 2)
                {
                    GameManager.Instance.EncyclopediaManager.UnlockEncyclopediaEntry(EncyclopediaManager.Entries.RepairingAutos);
                    GameManager.Instance.EncyclopediaManager.UnlockEncyclopediaEntry(EncyclopediaManager.Entries.HealingAllies);
                    GameManager.Instance.EncyclopediaManager.UnlockEncyclopediaEntry(EncyclopediaManager.Entries.EnemyRange);
                    GameManager.Instance.EncyclopediaManager.UnlockEncyclopediaEntry(EncyclopediaManager.Entries.DamageHealVariation);
                }
                else if (m_MissionInfo.m_Data.m_MissionID == 3)
                {
                    GameManager.Instance.EncyclopediaManager.UnlockEncyclopediaEntry(EncyclopediaManager.Entries.TileProperties);
                    GameManager.Instance.EncyclopediaManager.UnlockEncyclopediaEntry(EncyclopediaManager.Entries.Newspapaer);
                }
                else if (m_MissionInfo.m_Data.m_MissionID == 4)
                {
                    GameManager.Instance.EncyclopediaManager.UnlockEncyclopediaEntry(EncyclopediaManager.Entries.Invasion);
                }
                else if (m_MissionInfo.m_Data.m_MissionID == 7)
                {
                    GameManager.Instance.EncyclopediaManager.UnlockEncyclopediaEntry(EncyclopediaManager.Entries.RangedAttacks);
                    GameManager.Instance.EncyclopediaManager.UnlockEncyclopediaEntry(EncyclopediaManager.Entries.ReforcingAttacks);
                }
            }
        }

        #region MESSAGE

        /// <summary>
        /// Read from the mission state, so it turns false once a victory sets the state to DONE;
        /// code that needs the original value must read it before that change.
        /// </summary>
        public bool IsRetakeMission { get { return m_MissionInfo.m_MissionState == Revolution.Game.MissionSelection.MissionState.RETAKE; } }

        /// <summary>
        /// Every handler registered here has a matching removal in UnregisterMessages; adding an
        /// event means adding it to both, or the handler stays subscribed after the controller
        /// leaves.
        /// </summary>
        internal override void RegisterMessages()
        {
            var messageMng = MessagingManager.Instance;

            messageMng.RegisterEvent(TAG, CombatEvent.ACTION_PERFORMED, OnActionPerformed);
            messageMng.RegisterEvent(TAG, CombatEvent.PERFORMING_ACTION, OnActionStartToPerform);

            messageMng.RegisterEvent(TAG, CombatEvent.TEAM_FINISHED, OnTeamFinished);

            messageMng.RegisterEvent(TAG, CombatEvent.SELECT_UNIT, OnSelectUnit);
            messageMng.RegisterEvent(TAG, CombatEvent.UNSELECT_UNIT, OnUnselectUnit);
            messageMng.RegisterEvent(TAG, CombatEvent.RANGE_FOR_ACTION, OnRangeForAction);
            messageMng.RegisterEvent(TAG, CombatEvent.CHANGE_UNIT, OnChangeUnit);
            messageMng.RegisterEvent(TAG, CombatEvent.CHANGE_UNIT_FOR_ACTION, OnChangeUnitForAction);

            messageMng.RegisterEvent(TAG, CombatEvent.UNIT_INTERACTION, OnUnitInteraction);
            messageMng.RegisterEvent(TAG, CombatEvent.TILE_INTERACTION, OnTileInteraction);
            messageMng.RegisterEvent(TAG, CombatEvent.COMBAT_RESULT_FINISH_INTERACTION, OnCombatResultInteraction);
            messageMng.RegisterEvent(TAG, CombatEvent.PERFORM_ACTION_SELECT, OnConfirmInteraction);
            messageMng.RegisterEvent(TAG, CombatEvent.UNIT_GAIN_XP, OnUnitGainXp);
            messageMng.RegisterEvent(TAG, CombatEvent.SHOW_FEEDBACK, OnFeedback);
            messageMng.RegisterEvent(TAG, CombatEvent.SHOW_HP_BAR, OnShowHpFeedback);
            messageMng.RegisterEvent(TAG, CombatEvent.AUTO_JOIN, OnUnitJoin);
            messageMng.RegisterEvent(TAG, CombatEvent.AUTO_EJECT, OnUnitEject);
            messageMng.RegisterEvent(TAG, CombatEvent.JOIN_IN_ACION, OnJoinInPerforming);

            // Dialogs disable combat input when they start and re-enable it, or start the battle,
            // when they finish.
            GameManager.Instance.DialogManager.OnDialogStart += DisableCombataActions;
            GameManager.Instance.DialogManager.OnDialogFinished += EnableCombatActions;


            m_CombatHUD.OnMenuIn += OnCombatHUDMenuIn;
            m_CombatHUD.OnMenuOut += OnCombatHUDMenuOut;

            m_CombatHUD.RegisterMessages();
        }

        internal override void UnregisterMessages()
        {
            var messageMng = MessagingManager.Instance;
            messageMng.UnregisterEvent(TAG, CombatEvent.ACTION_PERFORMED, OnActionPerformed);
            messageMng.UnregisterEvent(TAG, CombatEvent.PERFORMING_ACTION, OnActionStartToPerform);
            messageMng.UnregisterEvent(TAG, CombatEvent.TEAM_FINISHED, OnTeamFinished);

            messageMng.UnregisterEvent(TAG, CombatEvent.SELECT_UNIT, OnSelectUnit);
            messageMng.UnregisterEvent(TAG, CombatEvent.UNSELECT_UNIT, OnUnselectUnit);
            messageMng.UnregisterEvent(TAG, CombatEvent.RANGE_FOR_ACTION, OnRangeForAction);
            messageMng.UnregisterEvent(TAG, CombatEvent.CHANGE_UNIT, OnChangeUnit);
            messageMng.UnregisterEvent(TAG, CombatEvent.CHANGE_UNIT_FOR_ACTION, OnChangeUnitForAction);

            messageMng.UnregisterEvent(TAG, CombatEvent.UNIT_INTERACTION, OnUnitInteraction);
            messageMng.UnregisterEvent(TAG, CombatEvent.TILE_INTERACTION, OnTileInteraction);
            messageMng.UnregisterEvent(TAG, CombatEvent.COMBAT_RESULT_FINISH_INTERACTION, OnCombatResultInteraction);
            messageMng.UnregisterEvent(TAG, CombatEvent.PERFORM_ACTION_SELECT, OnConfirmInteraction);
            messageMng.UnregisterEvent(TAG, CombatEvent.UNIT_GAIN_XP, OnUnitGainXp);
            messageMng.UnregisterEvent(TAG, CombatEvent.SHOW_FEEDBACK, OnFeedback);
            messageMng.UnregisterEvent(TAG, CombatEvent.SHOW_HP_BAR, OnShowHpFeedback);
            messageMng.UnregisterEvent(TAG, CombatEvent.JOIN_IN_ACION, OnJoinInPerforming);

            messageMng.UnregisterEvent(TAG, CombatEvent.AUTO_JOIN, OnUnitJoin);
            messageMng.UnregisterEvent(TAG, CombatEvent.AUTO_EJECT, OnUnitEject);

            GameManager.Instance.DialogManager.OnDialogStart -= DisableCombataActions;
            GameManager.Instance.DialogManager.OnDialogFinished -= EnableCombatActions;

            m_CombatHUD.OnMenuIn -= OnCombatHUDMenuIn;
            m_CombatHUD.OnMenuOut -= OnCombatHUDMenuOut;

            m_CombatHUD.UnregisterMessages();
        }

        #endregion


        #region Achievement

        /// <summary>
        /// Counted for the achievement check in DistributeAchievements, which only reports when no
        /// join happened during the mission.
        /// </summary>
        private void OnJoinInPerforming(SimpleEvent simpleEvent)
        {
            m_JoinInCount++;
        }

        #endregion

        #region data setup

        /// <summary>
        /// Takes the mission from the "Data" message queue if one is waiting; with no message, or a
        /// payload that is not a MissionInfo, m_MissionInfo stays null and later setup that reads
        /// it will fail.
        /// </summary>
        private void GetData()
        {
            if (MessagingManager.Instance.HasQueueItems("Data"))
            {
                var message = MessagingManager.Instance.DequeueMessage("Data");
                if (message != null)
                {
                    try
                    {
                        m_MissionInfo = message.m_Data as MissionInfo;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Por alguma razão, a mensagem não foi a esperada corretamente\n" + e.Message);
                    }
                }
            }

            // Player data is bound from the current save slot under the key "PlayerInfo" whether
            // or not a mission message was found.
            PlayerInfo = m_GameEntity.m_SaveManager.BindSlotData<PlayerInfo>("PlayerInfo");
        }

        #endregion

        #region Start Level

        /// <summary>
        /// Camera and UI setup run synchronously when the coroutine starts; only the callback is
        /// delayed by the 0.1 s wait, giving the scene a short pause before music and the opening
        /// path.
        /// </summary>
        private IEnumerator SetupCameraAndCombatUIController(Action callback)
        {
            m_MainScene = SceneManager.GetActiveScene();
            m_CameraController.Setup(m_MapController.m_Width, m_MapController.m_Height, m_MainScene, m_MissionInfo.m_Data.m_ActData.m_ActionTransitionMaterial);
            m_CombatUIController.Setup(this, m_MainScene);
            yield return new WaitForSeconds(0.1f);
            if (callback != null)
                callback();
        }

        #endregion

        #endregion

        #region ACTION FUNCTIONS

        #region UPDATE

        #region handle combat hud

        /// <summary>
        /// Dialog-finished handler. The first call starts the battle; later calls resume after a
        /// mid-battle dialog by restoring the HUD, setting m_BattleWon and forcing a turn change,
        /// which lets PassToNextTurn show the result if the goals are already met.
        /// </summary>
        protected virtual void EnableCombatActions(DialogDescriptor descriptor)
        {
            IsTurnEnabled = true;
            if (!m_BattleStated)
            {
                m_BattleStated = true;
                StartCoroutine(OnBattleBeginRoutine());
            }
            else
            {
                m_CombatHUD.gameObject.SetActive(true);
                m_CombatHUD.ShowUIMenuAndPassTurnButton();
                m_BattleWon = true;
                // Forces a turn change even though the current team may not have finished;
                // PassToNextTurn then checks win or loss before any new turn starts.
                OnNextTurn();
            }
        }

        /// <summary>
        /// HUD menu opening locks camera navigation and closing unlocks it, so dragging the map
        /// does not happen under an open menu.
        /// </summary>
        private void OnCombatHUDMenuOut()
        {
            m_CameraController.UnlockNavigation();
        }

        private void OnCombatHUDMenuIn()
        {
            m_CameraController.LockNavigation();
        }

        /// <summary>
        /// Hides the HUD object entirely while a dialog runs; EnableCombatActions or
        /// OnBattleBeginRoutine reactivates it.
        /// </summary>
        private void DisableCombataActions()
        {
            IsTurnEnabled = false;
            m_CombatHUD.HideUIMenuAndPassTurnButton();
            m_CombatHUD.gameObject.SetActive(false);
        }

        #endregion

        /// <summary>
        /// Leaves without the run-away rollback, so XP and levels gained in this mission are kept.
        /// </summary>
        public virtual void OnMissionOver()
        {
            ExitToMap(false);
        }

        /// <summary>
        /// Public hook for units to report a death to any listener of OnUnitDie.
        /// </summary>
        public virtual void CallUnitDiedEvent(UnitController unit)
        {
            if (OnUnitDie != null)
                OnUnitDie(unit);
        }

        /// <summary>
        /// Called when any unit starts an action. For enemy performers the banner switches to the
        /// enemy's team and the camera follows the action: to the last tile of the planned path, or
        /// to the performer's own tile when there is no path.
        /// </summary>
        private void OnActionStartToPerform(SimpleEvent simpleEvent)
        {
            var actionEvent = simpleEvent as GameActions.ActionEvent;
            if (actionEvent != null && actionEvent.m_Performer.m_UnitInfo.m_Alignment == Alignment.ENEMY)
            {
                m_CombatHUD.TurnControl.SetTeamBanner(actionEvent.m_Performer.m_UnitInfo.m_Team);
                if (m_InteractionData != null)
                {
                    var path = m_InteractionData.m_CurrentPath;
                    TileController pivot = null;
                    if (path != null && path.Count > 0)
                    {
                        pivot = path[path.Count - 1];
                    }
                    else if (actionEvent.m_Performer)
                    {
                        pivot = actionEvent.m_Performer.m_Tile;
                        var unit = actionEvent.m_Performer;
                        var type = actionEvent.m_Action;
                        // Towers only draw the camera when the starting action is the interaction
                        // data's attack type; other tower actions leave the camera where it is.
                        if (unit && unit is TowerController)
                        {
                            if (type == null || type != m_InteractionData.m_AttackType)
                            {
                                pivot = null;
                            }
                        }
                    }
                    if (pivot)
                    {
                        m_CameraController.MoveTo(pivot);
                    }
                }
            }
            // For every performer, input is blocked and the pending action buttons are cleared
            // until the action reports completion.
            IsTurnEnabled = false;
            m_CombatHUD.ShowUIMenuAndPassTurnButton();
            m_CombatUIController.ClearUnitActions();

            CurrentTeam.UnitStartedPerforming();
        }

        /// <summary>
        /// Called when one action of a performer completes. Allied performers store their game
        /// action for XP. A move also reapplies talents and clears the drawn path. If more actions
        /// remain queued, the next one is run at once, which is how a move followed by an attack
        /// plays out as a chain.
        /// </summary>
        private void OnActionPerformed(SimpleEvent evt)
        {
            var actionEvent = evt as GameActions.ActionEvent;
            if (actionEvent != null && actionEvent.m_Performer != null && actionEvent.m_Performer.IsAlly(Alignment.ALLY))
            {
                m_GameAction = actionEvent.m_Performer.GetGameAction(actionEvent.m_Action);
            }

            if (actionEvent.m_Action == m_InteractionData.m_MoveType)
            {
                CurrentTeam.ClearAndApplyTalents();
                m_MapController.ClearDisplayPath();
                ////	clear old path
            }

            if (m_InteractionData.m_Actions.Count > 0)
            {
                CurrentTeam.UnitFinishedPerforming();
                m_CurrentTeam.PerformAction(ref m_InteractionData);
            }
            else
            {
                // Player moves and cancels end without waiting for animations: input comes back,
                // and after a move the range, cancel and wait options are shown so the same unit
                // can still act. Every other action, and every AI action, waits for the animation
                // before finishing the unit.
                if (CurrentTeam == m_PlayerController)
                {
                    if (actionEvent.m_Action == m_InteractionData.m_MoveType)
                    {
                        IsTurnEnabled = true;
                        CurrentTeam.UpdateUnitsState();
                        CurrentTeam.UnitFinishedPerforming();
                        ShowCurrentRange();
                        m_CombatHUD.HideUIMenuAndPassTurnButton();
                    }
                    else if (actionEvent.m_Action == m_InteractionData.m_CancelType)
                    {
                        IsTurnEnabled = true;
                        CurrentTeam.UpdateUnitsState();
                        CurrentTeam.UnitFinishedPerforming();
                    }
                    else
                    {
                        WaitUnitFinishAnimation(OnUnitInteractionFinished);
                    }
                }
                else
                {
                    WaitUnitFinishAnimation(OnUnitInteractionFinished);
                }
            }
        }

        /// <summary>
        /// Hides the menu and pass-turn button so the action choice panel is the only way forward
        /// until it is confirmed or cleared.
        /// </summary>
        private void PrecalculateValuesAndShowActions()
        {
            m_CombatHUD.HideUIMenuAndPassTurnButton();
            m_CombatUIController.ShowInteractions(ref m_InteractionData, SelectionType.Interaction);
        }

        #region CONTROL

        private void WaitUnitFinishAnimation(Action callback)
        {
            StartCoroutine(FinishUnitAnimation(callback));
        }

        /// <summary>
        /// Polls once per frame until the performer reports its animation done. Autos update team
        /// unit states only when they have pilot info; other units always do. Then the performer is
        /// marked as no longer performing and the callback runs.
        /// </summary>
        IEnumerator FinishUnitAnimation(Action callback)
        {
            var performer = m_InteractionData.m_Performer;
            var animationOnGoing = true;
            while (animationOnGoing)
            {
                yield return m_WaitForEndOfFrame;
                if (performer.HasCurrentAnimationDone())
                {
                    animationOnGoing = false;
                }
            }
            if (performer.IsAuto)
            {
                if (performer.m_UnitInfo.m_PilotInfo != null)
                    CurrentTeam.UpdateUnitsState();
            }
            else
                CurrentTeam.UpdateUnitsState();

            CurrentTeam.UnitFinishedPerforming();
            if (callback != null)
                callback();
        }

        /// <summary>
        /// Awards XP first: allied performers get it for any action, others only when the stored
        /// action is a counter-attack. A win reported by the goal controller or the loss of all
        /// player units moves the turn machine to END and skips the per-unit bookkeeping.
        /// </summary>
        protected virtual void OnUnitInteractionFinished()
        {
            IsTurnEnabled = true;
            if (m_GameAction)
            {
                if (m_InteractionData.m_Performer.IsAlly(Alignment.ALLY))
                {
                    m_GameAction.TryToGiveXp(m_InteractionData);
                    m_GameAction = null;
                }
                else if (m_GameAction.GetType() == typeof(GameActions.CounterAttackAction))
                {
                    m_GameAction.TryToGiveXp(m_InteractionData);
                    m_GameAction = null;
                }
            }
            var evaluateVictory = m_GoalController.UpdateEvaluation(m_InteractionData);
            if (evaluateVictory || Lost())
            {
                m_Turn.MoveToNextState(TurnType.END);
                return;
            }

            // The unit is marked done; once the team has no active units left the team's
            // end-of-turn wait starts, otherwise the selection is cleared and the team moves on to
            // its next unit.
            CurrentTeam.MarkUnitAsFinished();
            if (!CurrentTeam.HasActiveUnits())
            {
                StartCoroutine(CurrentTeam.WaitToEndTurn());
            }
            else
            {
                ClearInteractionDataAndMapSelection();
                m_CurrentTeam.OnUnitFinished();
            }
        }

        /// <summary>
        /// Adds the cancel option unless told not to, adds a wait option only if one is not already
        /// there to avoid duplicates, then redraws the unit's range from its tile and shows the
        /// tile info panel.
        /// </summary>
        private void ShowCurrentRange(bool showCancel = true)
        {
            UnitController unit = m_InteractionData.m_Performer;
            if (showCancel)
                m_InteractionData.AddCancelAction();
            if (!m_InteractionData.HasWait())
                m_InteractionData.AddWaitAction();
            m_MapController.ChangeRange(unit.m_Tile, unit.m_UnitInfo);
            m_CombatUIController.ShowInteractions(ref m_InteractionData, SelectionType.TileInfo);
        }

        #endregion

        #endregion

        #region SETUP

        /// <summary>
        /// Creates a new GameObject to host the input component and routes its four touch events
        /// into the handlers further down.
        /// </summary>
        private void SetupInput()
        {
            m_InputHandler = new GameObject("InputHandler").AddComponent<InputHandler>();
            m_InputHandler.OnTouchDown += HandleOnTouchDown;
            m_InputHandler.OnTouchUp += HandleOnTouchUp;
            m_InputHandler.OnUp += HandleOnUp;
            m_InputHandler.OnDrag += HandleOnDrag;
        }

        /// <summary>
        /// The turn state machine runs on its own GameObject; its intro, start and next-turn events
        /// drive ShowTurnStart, team reset and the team switch.
        /// </summary>
        private void SetupTurn()
        {
            m_Turn = new GameObject("TurnHolder").AddComponent<Turn>();
            m_Turn.OnTurnIntro += OnTurnIntro;
            m_Turn.OnTurnStarted += OnTurnStarted;
            m_Turn.OnNextTurn += OnNextTurn;
        }

        /// <summary>
        /// The player team is built from the current deployment in PlayerInfo, so PlayerInfo must
        /// be loaded before this runs.
        /// </summary>
        private void SetupPlayerTeam()
        {
            m_PlayerController = new GameObject("PlayerController").AddComponent<PlayerController>();
            var units = PlayerInfo.GetCurrentDeploy();
            m_PlayerController.InitializeTeam(units, m_MapSpawnController, m_InteractionData, this);
        }

        /// <summary>
        /// The AI team gets no unit list here (null is passed), and all its units are set idle
        /// after initialisation.
        /// </summary>
        private void SetupAITeam()
        {
            m_AIController = new GameObject("AIController").AddComponent<AIController>();
            m_AIController.InitializeTeam(null, m_MapSpawnController, m_InteractionData, this);
            m_AIController.SetAllUnitIdle();
        }

        #endregion

        #region HUD BATTLE
        
        private void ShowHUDBattleStart()
        {
            StartCoroutine(ShowHUDBattleStartRoutine());
        }

        /// <summary>
        /// Waits 0.8 s, shows the battle-start banner, waits 1.5 s more, then either hands off to
        /// OnBattleBegin or starts turns directly.
        /// </summary>
        private IEnumerator ShowHUDBattleStartRoutine()
        {
            yield return m_WaitForHeightSeconds;
            m_CombatHUD.ShowBattleStart();

            yield return m_WaitForMissionDescription;

            // With a listener the flag stays false so the later EnableCombatActions or
            // ReturnToMission call starts the battle routine; without one the routine runs here
            // and the flag is set to stop it being started twice.
            if (OnBattleBegin != null)
            {
                m_BattleStated = false;
                OnBattleBegin();
            }
            else
            {
                m_BattleStated = true;
                yield return OnBattleBeginRoutine();
            }
        }

        /// <summary>
        /// Blocks input for the 0.3 s lead-in and the 2 s turn message, shows the HUD, advances the
        /// turn machine to its first state and reports the stage start, then enables input and
        /// unlocks encyclopedia entries.
        /// </summary>
        protected IEnumerator OnBattleBeginRoutine()
        {
            m_IsTurnEnabled = false;
            yield return m_WaitForZeroDotThreeSeconds;

            m_CombatHUD.gameObject.SetActive(true);
            m_CombatHUD.HideBattleStart();
            m_Turn.MoveToNextState(TurnType.NONE);
            GameManager.Instance.Analytics.StageStart(m_MissionInfo, PlayerInfo, IsRetakeMission);
            yield return m_WaitForTurnMessage;
            m_IsTurnEnabled = true;
            m_CombatHUD.ShowUIMenuAndPassTurnButton();

            TriggerEncyclopedia();
        }

        #endregion

        #region TURN

        /// <summary>
        /// Only ends the turn when the current team still has active units; with none left the team
        /// is already ending its turn.
        /// </summary>
        public void ForceEndTurn()
        {
            if (m_CurrentTeam.HasActiveUnits())
            {
                m_Turn.MoveToNextState(TurnType.END);
            }
        }

        public void FastenTurn()
        {
            Time.timeScale = ENEMY_TURN_MAX_SPEED;
        }

        #endregion

        #region TEAM FINISHED

        /// <summary>
        /// A team reporting it has finished waits 0.5 s before the turn machine is advanced.
        /// </summary>
        protected virtual void OnTeamFinished(SimpleEvent simpleEvent)
        {
            StartCoroutine(OnTeamFinishedRoutine());
        }

        private IEnumerator OnTeamFinishedRoutine()
        {
            yield return m_WaitForNextTurn;
            m_Turn.MoveToNextState(TurnType.NONE);
        }

        #endregion

        #endregion

        #region HELPERS

        /// <summary>
        /// Takes the alignment of the team whose turn just ended and switches to the other: ALLY
        /// hands over to the AI team, ENEMY to the player team. Any other alignment leaves the team
        /// unchanged, but its unit performance is still cleared.
        /// </summary>
        protected void SetCurrentTeam(Alignment alignment)
        {
            switch (alignment)
            {
                case Alignment.ALLY:
                    m_CurrentTeam = m_AIController;
                    m_CombatHUD.TurnControl.EnemyTurn();
                    break;
                case Alignment.ENEMY:
                    m_CurrentTeam = m_PlayerController;
                    m_CombatHUD.TurnControl.PlayerTurn();
                    m_CombatHUD.TurnControl.SetTeamBanner(3);
                    break;
            }
            m_CurrentTeam.ClearUnitPerformance();
        }

        #endregion

        #region INTERACTIONS

        #region CHANGES

        /// <summary>
        /// Handles the end of a battle. Camera motion is stopped and locked, defeat counts are
        /// copied into the mission, and the play count rises by one. The mission counts as won when
        /// at least one player unit is alive.
        /// </summary>
        protected virtual void OnCombatResultInteraction(SimpleEvent simpleEvent)
        {
            if (m_CameraController)
            {
                m_CameraController.StopCameraMotion();
                m_CameraController.LockNavigation();
            }
            m_MissionInfo.m_AlliesDefeated = m_PlayerController.DeadUnits;
            m_MissionInfo.m_EnemiesDefeated = m_AIController.DeadUnits;
            // Stolen autos are always recorded as zero here.
            m_MissionInfo.m_AutosStolen = 0;
            PlayerInfo.SetLatestMissionPlayed(m_MissionInfo.m_MissionID);
            m_MissionInfo.m_PlayedCount++;
            m_MissionInfo.m_MissionAccomplished = m_PlayerController.HasUnitsAlive();
            if (m_MissionInfo.m_MissionAccomplished)
            {
                // Empty allied autos are added to the survivor list before rewards, so they count
                // as surviving in the reward calculation and in the analytics calls that follow.
                m_PlayerController.AllUnitsAlive.AddRange(m_PlayerController.GetMyEmptyAutos(Alignment.ALLY));
                var spawnData = m_MapSpawnController.GetEnemies(false, PlayerInfo.CurrentPhase.m_CurrentCP, IsRetakeMission);
                Rewards.RewardController.CalculateReward(PlayerInfo, m_MissionInfo, spawnData, m_PlayerController.AllUnitsAlive);

                // Retake missions pay the retake prize, and first plays the normal prize, into the
                // current phase's CP.
                if (IsRetakeMission)
                {
                    PlayerInfo.CurrentPhase.m_CurrentCP += m_MissionInfo.m_Data.m_CPRetakePrize;
                }
                else
                {
                    PlayerInfo.CurrentPhase.m_CurrentCP += m_MissionInfo.m_Data.m_CPPrize;
                }
                // On a first win every AVAILABLE mission in the phase becomes BLOCKED, then each
                // index in m_MissionsToEnable is re-opened if BLOCKED. Example: states DONE,
                // AVAILABLE, AVAILABLE, BLOCKED with indices 2 and 3 to enable end as DONE,
                // BLOCKED, AVAILABLE, AVAILABLE. DONE and RETAKE entries are never changed, and
                // each index must lie inside the phase's mission array.
                if (!IsRetakeMission)
                {
                    var missions = PlayerInfo.CurrentPhase.m_MissionsInfo;
                    for (int i = 0; i < missions.Length; i++)
                    {
                        if (missions[i].m_MissionState == Revolution.Game.MissionSelection.MissionState.AVAILABLE)
                        {
                            missions[i].m_MissionState = Revolution.Game.MissionSelection.MissionState.BLOCKED;
                        }
                    }
                    for (int i = 0; i < m_MissionInfo.m_Data.m_MissionsToEnable.Length; i++)
                    {
                        var currentIndex = m_MissionInfo.m_Data.m_MissionsToEnable[i];
                        var currentMissionInfo = missions[currentIndex];
                        if (currentMissionInfo.m_MissionState == Revolution.Game.MissionSelection.MissionState.BLOCKED)
                        {
                            missions[m_MissionInfo.m_Data.m_MissionsToEnable[i]].m_MissionState = Revolution.Game.MissionSelection.MissionState.AVAILABLE;
                        }
                    }
                }
                // Captured before the state becomes DONE, since IsRetakeMission reads the state
                // and would be false afterwards.
                var wasRetake = IsRetakeMission;
                m_MissionInfo.m_MissionState = Revolution.Game.MissionSelection.MissionState.DONE;
                m_CombatHUD.ShowVictory(m_MissionInfo, PlayerInfo, true);
                // When a save slot is active, it records the chapter, act and mission of this win
                // as the last one played.
                var info = m_GameEntity.m_SaveManager.CurrentSaveSlot;
                GameManager.Instance.Analytics.StageWin(m_MissionInfo, PlayerInfo, wasRetake, m_PlayerController.AllUnitsAlive);
                if (info != null)
                {
                    info.m_LastChapterID = m_MissionInfo.m_Data.m_PhaseId;
                    info.m_LastMissionAct = m_MissionInfo.m_Data.m_ActData.m_ActNumber;
                    info.m_LastMissionID = m_MissionInfo.m_Data.m_MissionID;
                }
            }
            else
            {
                GameManager.Instance.Analytics.StageLost(m_MissionInfo, PlayerInfo, IsRetakeMission, m_PlayerController.AllUnitsAlive);
                m_CombatHUD.ShowDefeat(m_MissionInfo);
            }

            // Achievements are checked before saving, and both the slot data and the full save run
            // after a win or a loss.
            DistributeAchievements(false);
            m_GameEntity.m_SaveManager.SaveSlotData();
            m_GameEntity.m_SaveManager.SaveAll();
        }

        /// <summary>
        /// The win checks run when forceWin is set or the mission was won; the CP threshold of 600
        /// and the per-act mission counts are checked on every call. Each check only sends a report
        /// to the play service and does not track whether it was sent before.
        /// </summary>
        protected void DistributeAchievements(bool forceWin = false)
        {
            const string DEFEAT_THE_FIRST_FOUR_MISSIONS = "ACHIEVEMENT_ID_BG";
            if (forceWin || m_MissionInfo.m_MissionAccomplished)
            {
                GameManager.Instance.PlayService.ReportAchievement("ACHIEVEMENT_ID_AA");
                if (IsRetakeMission)
                {
                    GameManager.Instance.PlayService.ReportAchievement(DEFEAT_THE_FIRST_FOUR_MISSIONS);
                }

                if (m_MissionInfo.m_AlliesDefeated == 0)
                {
                    GameManager.Instance.PlayService.ReportAchievement("ACHIEVEMENT_ID_BQ");
                }

                if (PlayerInfo.CurrentPhase.m_PhaseId == 1 && !m_PlayerController.HasHeroes())
                {
                    GameManager.Instance.PlayService.ReportAchievement("ACHIEVEMENT_ID_DQ");
                }

                var units = PlayerInfo.GetCurrentDeploy();
                if (PlayerInfo.HasAllAutoTypesInThisSequence(units))
                {
                    GameManager.Instance.PlayService.ReportAchievement("ACHIEVEMENT_ID_EA");
                }

                if (PlayerInfo.HasUniqueUnitsDeploy())
                {
                    GameManager.Instance.PlayService.ReportAchievement("ACHIEVEMENT_ID_Gg");
                }

                if (m_JoinInCount == 0)
                {
                    GameManager.Instance.PlayService.ReportAchievement("ACHIEVEMENT_ID_EQ");
                }

                if (m_MissionInfo.m_MissionID == 15 && PlayerInfo.CurrentPhase.m_PhaseId == 1)
                {
                    int retakeMissionCount = PlayerInfo.GetRetakeMissionsCount();
                    GameManager.Instance.PlayService.ReportAchievement("ACHIEVEMENT_ID_BA");
                }
                else if (m_MissionInfo.m_MissionID == 14 && PlayerInfo.CurrentPhase.m_PhaseId == 2)
                {
                    int retakeMissionCount = PlayerInfo.GetRetakeMissionsCount();
                    GameManager.Instance.PlayService.ReportAchievement("ACHIEVEMENT_ID_Fg");
                }

                CountAllActDataAndDistributeAchievement(completionist: true);
            }

            // Example: a phase with 650 CP passes the check even on a defeat, because this part
            // runs outside the win block.
            const string edition_limited_to_wich_resources = "ACHIEVEMENT_ID_Ew";
            if (PlayerInfo.CurrentPhase.m_CurrentCP >= 600)
            {
                GameManager.Instance.PlayService.ReportAchievement(edition_limited_to_wich_resources);
            }

            // The per-act count is skipped when the phase's first mission has no data loaded.
            if (PlayerInfo.CurrentPhase.m_MissionsInfo[0].m_Data != null)
            {
                CountAllActDataAndDistributeAchievement();
            }
        }

        /// <summary>
        /// Counts unfinished missions per act, with act numbers 1 to 3 mapped to slots 0 to 2. A
        /// mission counts when it is not DONE; in the default mode RETAKE missions are also left
        /// out, while completionist mode counts them. Missions without data are ignored.
        /// </summary>
        private void CountAllActDataAndDistributeAchievement(bool completionist = false)
        {
            int[] remainingMissions = new int[3];
            foreach (MissionInfo mission in PlayerInfo.CurrentPhase.m_MissionsInfo)
            {
                if (mission.m_Data != null)
                {
                    int actData = mission.m_Data.m_ActData.m_ActNumber - 1;

                    if (mission.m_MissionState != Revolution.Game.MissionSelection.MissionState.DONE)
                    {
                        if (completionist || mission.m_MissionState != Revolution.Game.MissionSelection.MissionState.RETAKE)
                            remainingMissions[actData]++;
                    }
                }
            }

            // Completionist mode reports when at most one mission is left across all three acts,
            // e.g. counts 0, 1, 0 sum to 1. Otherwise the first two acts are checked separately,
            // each reporting when its count is zero; phase 1 and later phases report different
            // IDs.
            if (PlayerInfo.CurrentPhase.m_PhaseId == 1)
            {
                if (completionist)
                {
                    if (remainingMissions[0] + remainingMissions[1] + remainingMissions[2] <= 1)
                    {
                        GameManager.Instance.PlayService.ReportAchievement("ACHIEVEMENT_ID_Bw");
                    }
                }
                else
                {
                    if (remainingMissions[0] == 0)
                    {
                        GameManager.Instance.PlayService.ReportAchievement("ACHIEVEMENT_ID_Ag");
                    }

                    if (remainingMissions[1] == 0)
                    {
                        GameManager.Instance.PlayService.ReportAchievement("ACHIEVEMENT_ID_Aw");
                    }
                }
            }
            else
            {
                if (completionist)
                {
                    if (remainingMissions[0] + remainingMissions[1] + remainingMissions[2] <= 1)
                    {
                        GameManager.Instance.PlayService.ReportAchievement("ACHIEVEMENT_ID_Bw");
                    }
                }
                else
                {
                    if (remainingMissions[0] == 0)
                    {
                        GameManager.Instance.PlayService.ReportAchievement("ACHIEVEMENT_ID_FA");
                    }

                    if (remainingMissions[1] == 0)
                    {
                        GameManager.Instance.PlayService.ReportAchievement("ACHIEVEMENT_ID_FQ");
                    }
                }
            }
        }

        #endregion


        #region EXIT

        /// <summary>
        /// Running away reports a quit and rolls each deployed unit back to its XP and level from
        /// before the mission. Talents needing a level above that previous level are marked
        /// unavailable again: with previous level 3, a talent requiring 4 is locked while one
        /// requiring 3 stays.
        /// </summary>
        internal void ExitToMap(bool runAway)
        {
            if (runAway)
            {
                GameManager.Instance.Analytics.StageQuit(m_MissionInfo, PlayerInfo, IsRetakeMission, m_PlayerController.AllUnitsAlive);

                var units = PlayerInfo.GetCurrentDeploy();
                foreach (var unit in units)
                {
                    if (unit != null)
                    {
                        unit.m_CurrentXp = unit.m_PreviousXp;
                        unit.m_CurrentLevel = unit.m_PreviousLevel;
                        for (int i = 0; i < unit.m_TalentsSet.Count; i++)
                        {
                            if (unit.m_TalentsSet[i].m_Data.m_LevelRequired > unit.m_PreviousLevel)
                            {
                                unit.m_TalentsSet[i].m_Available = false;
                            }
                        }
                    }
                }
            }
            // Sound and pooled objects are cleared before the state change to mission selection,
            // whichever way the mission ended.
            GameManager.Instance.SoundManager.Clear();
            GameManager.Instance.PoolManager.Clear();
            m_GameEntity.ChangeState(new MissionSelection(true));
        }
        #endregion

        #region INPUT EVENTS

        /// <summary>
        /// Draws the selected performer's range from its own tile.
        /// </summary>
        private void OnSelectUnit(SimpleEvent simpleEvent)
        {
            UnitController unit = m_InteractionData.m_Performer;
            m_MapController.Change(unit.m_Tile, unit.m_UnitInfo);
        }

        /// <summary>
        /// Clears the drawn path, the unit highlight, the action buttons, the map selection and the
        /// interaction data. It is also called with a null event from tile and confirm handling.
        /// </summary>
        private void OnUnselectUnit(SimpleEvent simpleEvent)
        {
            m_MapController.ClearDisplayPath();
            m_CombatUIController.UnselectUnits();
            m_CombatUIController.ClearUnitActions();
            ClearInteractionDataAndMapSelection();
        }

        /// <summary>
        /// Redraws range without adding a cancel option; a wait option is still added if missing.
        /// </summary>
        private void OnRangeForAction(SimpleEvent simpleEvent)
        {
            ShowCurrentRange(false);
        }

        /// <summary>
        /// Moves the camera to the newly selected performer before redrawing its range.
        /// </summary>
        private void OnChangeUnit(SimpleEvent simpleEvent)
        {
            UnitController unit = m_InteractionData.m_Performer;
            m_CameraController.MoveTo(unit.m_Tile);
            m_MapController.Change(unit.m_Tile, unit.m_UnitInfo);
        }

        private void OnChangeUnitForAction(SimpleEvent simpleEvent)
        {
            UnitController unit = m_InteractionData.m_Performer;
            m_MapController.ChangeRange(unit.m_Tile, unit.m_UnitInfo);
            m_CombatUIController.ShowInteractions(ref m_InteractionData, SelectionType.UnitInfo);
        }

        #endregion

        /// <summary>
        /// Takes the interaction data carried by the event as the new shared record. When the
        /// performer can reach more than one tile and the target is only in attack reach of the
        /// current move selection, the path leads to the nearest movable tile from the target;
        /// otherwise it leads to the target with the target tile's own action type.
        /// </summary>
        private void OnUnitInteraction(SimpleEvent simpleEvent)
        {
            m_InteractionData = (InteractionData)simpleEvent.m_Data;
            if (m_InteractionData.m_Performer == null)
            {
                return;
            }
            TileController start = m_InteractionData.m_Performer.m_Tile;
            TileController end = m_InteractionData.m_Receiver;

            // Stays at -1 when the performer has no unit info, which fails the reach test and
            // falls through to direct pathfinding.
            float move = -1;
            if (m_InteractionData.m_Performer != null && m_InteractionData.m_Performer.m_UnitInfo != null)
                move = m_InteractionData.m_Performer.m_UnitInfo.CurrentStatus.m_Reach;
            List<TileController> path = null;
            if (m_MapController.HasMoveSelection && move > 1 && m_MapController.IsTileInReach(end))
            {
                var nearestTileFromReach = m_MapController.GetNearestMoveTileFromReach(end);
                if (nearestTileFromReach)
                {
                    path = m_MapController.FindValidPath(start, nearestTileFromReach, typeof(GameActions.MoveAction));
                }
                else
                {
                    path = m_MapController.FindValidPath(start, end, end.m_CurrentAction);
                }
            }
            else
            {
                path = m_MapController.FindValidPath(start, end, end.m_CurrentAction);
            }
            // Action list is rebuilt from scratch: a move first when a non-empty path exists, then
            // the target tile's action, giving either [move, action] or [action].
            m_InteractionData.m_Actions.Clear();

            if (path != null && path.Count > 0)
            {
                m_InteractionData.m_CurrentPath = path;
                m_InteractionData.AddMove();
            }

            m_InteractionData.m_Actions.Add(end.m_CurrentAction);
            PrecalculateValuesAndShowActions();
        }

        /// <summary>
        /// The receiver tile's unit slot is passed by reference so the team can change what the
        /// tile holds when the unit joins.
        /// </summary>
        private void OnUnitJoin(SimpleEvent simpleEvent)
        {
            m_CurrentTeam.OnUnitJoinIn(m_InteractionData.m_Performer, ref m_InteractionData.m_Receiver.m_UnitInTile);
        }

        /// <summary>
        /// The ejecting performer is handed to its own team by alignment. A survivor that is an
        /// enemy of the team whose turn it is returns to idle; a dead performer has all child
        /// sprites set to sorting order 1 and enters the die state. Either way it ends on the
        /// receiver tile.
        /// </summary>
        private void OnUnitEject(SimpleEvent simpleEvent)
        {
            var interaction = (InteractionData)simpleEvent.m_Data;
            var performer = interaction.m_Performer;
            if (performer.m_UnitInfo.m_Alignment == Alignment.ALLY)
            {
                m_PlayerController.OnUnitEject(performer, interaction.m_Receiver.m_UnitInTile);
            }
            else if (performer.m_UnitInfo.m_Alignment == Alignment.ENEMY)
            {
                m_AIController.OnUnitEject(performer, interaction.m_Receiver.m_UnitInTile);
            }

            if (performer.IsAlive)
            {
                if (performer.IsEnemy(CurrentTeam.m_Alignment))
                {
                    performer.m_StateController.SetState(performer.m_StateController.m_IdleState);
                    performer.Refresh();
                }
            }
            else
            {
                var renderers = performer.GetComponentsInChildren<SpriteRenderer>();
                for (int i = 0; i < renderers.Length; i++)
                {
                    renderers[i].sortingOrder = 1;
                }
                performer.m_StateController.SetState(performer.m_StateController.m_DieState);
            }
            performer.SetTile(interaction.m_Receiver);
        }

        /// <summary>
        /// Dead units gain nothing. An auto with a pilot has the XP cut to three quarters,
        /// truncated to a whole number, and both pilot and auto receive the reduced amount: 10 XP
        /// becomes 7. Autos without a pilot and other units gain the full value, and the feedback
        /// shows whatever value was applied.
        /// </summary>
        private void OnUnitGainXp(SimpleEvent simpleEvent)
        {
            var data = (GainXpData)simpleEvent.m_Data;
            if (data.m_UnitController.IsAlive)
            {
                if (data.m_UnitController.IsAuto)
                {
                    var auto = data.m_UnitController as AutoController;
                    if (auto != null && auto.m_Pilot != null)
                    {
                        data.m_XP = (int)(data.m_XP * 0.75f);
                        auto.PilotGainXp(data.m_XP);
                    }
                }
                data.m_UnitController.GainXp(data.m_XP);
                m_CombatHUD.ShowFeedback(UIFeedbackType.XP, data.m_XP.ToString(), m_InteractionData);
            }
        }

        /// <summary>
        /// Feedback and HP bar events are forwarded to the HUD; the HP bar event object itself must
        /// be a ShowHpBarEvent.
        /// </summary>
        private void OnFeedback(SimpleEvent simpleEvent)
        {
            var data = (UIFeedbackData)simpleEvent.m_Data;
            m_CombatHUD.ShowFeedback(data.m_FeedbackType, data.m_Value, m_InteractionData);
        }

        private void OnShowHpFeedback(SimpleEvent simpleEvent)
        {
            m_CombatHUD.ShowHpBar((Revolution.UI.GameCombat.ShowHpBarEvent)simpleEvent);
        }

        /// <summary>
        /// The event data is the chosen action type. Without a planned move, that action is moved
        /// to the front of the list so it runs first; with a move, the order stays so the move runs
        /// before it. A null choice cancels the selection instead of performing anything.
        /// </summary>
        internal void OnConfirmInteraction(SimpleEvent simpleEvent)
        {
            var action = simpleEvent.m_Data as Type;
            if (!m_InteractionData.HasMove())
            {
                m_InteractionData.m_Actions.Remove(action);
                m_InteractionData.m_Actions.Insert(0, action);
            }

            if (action != null)
            {
                m_MapController.ClearSelection();
                m_CurrentTeam.PerformAction(ref m_InteractionData);
            }
            else
            {
                OnUnselectUnit(null);
            }
            m_CombatUIController.ClearAll();
        }

        /// <summary>
        /// Tile interaction events only reset the selection.
        /// </summary>
        private void OnTileInteraction(SimpleEvent simpleEvent)
        {
            ClearInteractionDataAndMapSelection();
        }

        /// <summary>
        /// Restores the menu and pass-turn button, clears map highlights, empties the shared
        /// interaction data and removes action buttons; every selection change passes through here.
        /// </summary>
        protected void ClearInteractionDataAndMapSelection()
        {
            m_CombatHUD.ShowUIMenuAndPassTurnButton();
            m_MapController.ClearSelection();
            m_InteractionData.ClearData();
            m_CombatUIController.ClearUnitActions();
        }

        #endregion

        #region TURN

        #region NEXT TURN AND PASS TO

        /// <summary>
        /// Blocks input and locks the camera, resets the outgoing team, switches to the other team
        /// and clears the selection. A player turn first moves the camera to the tile of the last
        /// unit that acted (or passes null if none) and waits for the camera to arrive before
        /// passing the turn; the AI turn passes at once.
        /// </summary>
        protected virtual void OnNextTurn()
        {
            IsTurnEnabled = false;
            m_CombatHUD.HideUIMenuAndPassTurnButton();
            m_CameraController.LockNavigation();
            m_CurrentTeam.ResetTeam();
            SetCurrentTeam(m_CurrentTeam.m_Alignment);
            ClearInteractionDataAndMapSelection();

            if (m_CurrentTeam == m_PlayerController)
            {
                var lastPerformedUnit = m_CurrentTeam.GetLastPerformedUnit();
                TileController cameraPivot = null;
                if (lastPerformedUnit)
                {
                    cameraPivot = lastPerformedUnit.m_Tile;
                }

                m_CameraController.MoveTo(cameraPivot, () =>
                {
                    IsTurnEnabled = false;
                    StartCoroutine(PassToNextTurn());
                });
            }
            else
            {
                StartCoroutine(PassToNextTurn());
                IsTurnEnabled = false;
            }
        }

        /// <summary>
        /// Waits 0.5 s and restores normal time scale. The first win with OnBlatteWin assigned
        /// calls it instead of ending; a win with that path done, a win without a listener, or a
        /// loss dispatches the result event; otherwise the turn machine advances and the combat UI
        /// is cleared.
        /// </summary>
        protected virtual IEnumerator PassToNextTurn()
        {
            yield return m_WaitForNextTurn;
            Time.timeScale = 1;
            var isWon = m_GoalController.Won();
            if (!m_BattleWon && isWon && OnBlatteWin != null)
            {
                m_BattleWon = false;
                OnBlatteWin();
            }
            else if (isWon || Lost())
            {
                m_BattleWon = true;
                MessagingManager.Instance.DispatchEvent(TAG, CombatEvent.COMBAT_RESULT_FINISH_INTERACTION);
            }
            else
            {
                m_Turn.MoveToNextState(TurnType.NONE);
                m_CombatUIController.ClearAll();
            }
        }

        /// <summary>
        /// The battle is lost exactly when the player team has no living units.
        /// </summary>
        protected bool Lost()
        {
            return !m_PlayerController.HasUnitsAlive();
        }
        #endregion

        #region TEAM FUNCTIONS

        /// <summary>
        /// A new turn resets the team that is now current and lets it start acting.
        /// </summary>
        private void OnTurnStarted()
        {
            m_CurrentTeam.ResetTeam();
            m_CurrentTeam.OnTurnStarted();
        }

        private void OnTurnIntro()
        {
            StartCoroutine(ShowTurnStart());
        }

        /// <summary>
        /// Shows the turn banner for the current team for 2 s, advances the turn machine, then
        /// after 0.5 s unlocks camera navigation only on the player's turn; the AI turn keeps it
        /// locked.
        /// </summary>
        private IEnumerator ShowTurnStart()
        {
            m_CombatHUD.ShowTurnStart(m_CurrentTeam.m_Alignment);
            yield return m_WaitForTurnMessage;
            m_CombatHUD.HideTurnStart();
            m_Turn.MoveToNextState(TurnType.NONE);
            yield return new WaitForSeconds(0.5f);
            if (m_CurrentTeam.m_Alignment == Alignment.ALLY)
            {
                m_CameraController.UnlockNavigation();
            }
        }
        #endregion

        #endregion

        #region BUTTONS

        #region COMBAT RESULTS

        /// <summary>
        /// When a cinematic controller exists, the win-level cinematic runs first and the result
        /// event is dispatched when it finishes; otherwise the event goes out at once.
        /// </summary>
        public virtual void BtWin()
        {
            if (GameManager.Instance.Cinematic)
            {
                GameManager.Instance.Cinematic.TriggerEvent(Cinematics.CinematicController.EventType.WIN_LEVEL, m_MissionInfo.m_Data,
                    () => MessagingManager.Instance.DispatchEvent(TAG, CombatEvent.COMBAT_RESULT_FINISH_INTERACTION)
                    );
            }
            else
            {
                MessagingManager.Instance.DispatchEvent(TAG, CombatEvent.COMBAT_RESULT_FINISH_INTERACTION);
            }
        }

        /// <summary>
        /// Leaves to mission selection only while player input is enabled, without going through
        /// ExitToMap.
        /// </summary>
        public void BtLose()
        {
            if (IsTurnEnabled)
            {
                m_GameEntity.ChangeState(new MissionSelection(true));
            }
        }

        #endregion

        #endregion

        #region INPUT FUNCTIONS

        #region EVENTS CALLS (usually regular inputs)

        /// <summary>
        /// Drags move the camera only while input is enabled.
        /// </summary>
        private void HandleOnDrag(InputHandler.AxisDirection axisDirection, Vector2 dragWidth)
        {
            if (!IsTurnEnabled)
                return;

            m_CameraController.HandleDrag(axisDirection, dragWidth);
        }

        /// <summary>
        /// Touches are ignored while any player unit is still performing an action.
        /// </summary>
        private void HandleOnTouchDown(Vector2 pos)
        {
            if (m_PlayerController.HasUnitPerformingAction())
            {
                return;
            }
            m_CameraController.HandleOnTouchDown(pos);
        }

        private void HandleOnTouchUp(Vector2 pos)
        {
            if (m_PlayerController.HasUnitPerformingAction())
            {
                return;
            }
            m_CameraController.HandleOnTouchUp(pos);
        }

        /// <summary>
        /// The camera handles every release first; the release then goes on to unit or tile
        /// selection.
        /// </summary>
        private void HandleOnUp(Vector3 mousePosition)
        {
            if (m_PlayerController.HasUnitPerformingAction())
            {
                Debug.LogWarning("Some unit is still performing action.");
                return;
            }
            m_CameraController.HandleOnUp(mousePosition);
            HandleInputDecision(mousePosition);
        }

        /// <summary>
        /// Selection runs only on the player's turn with input enabled. A ray from the screen
        /// position picks the first collider with an interactable component; a tile holding a unit
        /// is treated as a click on that unit.
        /// </summary>
        private void HandleInputDecision(Vector3 mousePosition)
        {
            if (!IsTurnEnabled)
                return;
            if (m_CurrentTeam == m_AIController)
                return;
            Ray ray = Camera.main.ScreenPointToRay(mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                BaseInteractableController raycastHit = hit.collider.gameObject.GetComponent<BaseInteractableController>();

                if (null != raycastHit)
                {
                    m_InteractionData.m_CurrentClickedInteractable = raycastHit;
                    // The clicked interactable is stored before this check, so a tap that lands on
                    // a UI element with a selected object still updates it but selects nothing on
                    // the map.
                    if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject() && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != null)
                        return;
                    if (raycastHit is UnitController)
                    {
                        HandleUnitSelection(raycastHit as UnitController);
                    }
                    else if (raycastHit is TileController)
                    {
                        var tile = raycastHit as TileController;
                        if (tile.HasUnit)
                        {
                            m_InteractionData.m_CurrentClickedInteractable = tile.m_UnitInTile;
                            HandleUnitSelection(tile.m_UnitInTile);
                        }
                        else
                            HandleTileSelection(raycastHit as TileController);
                    }

                }
            }
        }

        /// <summary>
        /// The unit click is handled here when it is the enemy's turn or the player team does not
        /// take the decision itself; when the player team does, only the target arrow is hidden and
        /// the unit info shown.
        /// </summary>
        private void HandleUnitSelection(UnitController currentClickedInteractable)
        {
            if (m_CurrentTeam.m_Alignment == Alignment.ENEMY
                || !m_PlayerController.MakeInputDecision(m_InteractionData))
            {
                // With a performer already selected, clicking an enemy whose tile carries an
                // action builds the attack through OnUnitInteraction; an enemy out of any action
                // range drops the selection and shows that enemy's range.
                if (m_InteractionData.m_Performer)
                {
                    UnitController lastUnselected = null;
                    if (currentClickedInteractable.m_UnitInfo.m_Alignment == Alignment.ENEMY)
                    {
                        m_InteractionData.m_Receiver = currentClickedInteractable.m_Tile;
                        if (currentClickedInteractable.m_Tile.m_CurrentAction != null)
                        {
                            OnUnitInteraction(new SimpleEvent(m_InteractionData));
                        }
                        else
                        {
                            m_CombatHUD.ShowUIMenuAndPassTurnButton();
                            m_CombatUIController.ClearUnitActions();
                            m_MapController.ClearDisplayPath();
                            // Data is cleared before showing the enemy range so the old performer
                            // is dropped, and cleared again afterwards so the enemy is not left as
                            // a selection.
                            m_InteractionData.ClearData();
                            TryToShowEnemyRange(currentClickedInteractable);
                            m_InteractionData.ClearData();
                        }
                    }
                    else
                    {
                        // Clicking a friendly unit replaces the performer. Clicking the same unit
                        // twice shows its actions with cost; a different unit shows its movement
                        // range if it has a free action, its costly actions otherwise, or only its
                        // own tile when it can act no more.
                        lastUnselected = m_InteractionData.m_Performer;
                        m_InteractionData.ClearData();
                        m_InteractionData.m_Performer = currentClickedInteractable;
                        m_CombatHUD.ShowUIMenuAndPassTurnButton();
                        m_CombatUIController.ClearUnitActions();
                        m_MapController.ClearDisplayPath();
                        if (lastUnselected == currentClickedInteractable)
                        {
                            if (currentClickedInteractable.CanPerformActionWithCost)
                            {
                                TryShowActionsWithCost(currentClickedInteractable);
                            }
                        }
                        else
                        {
                            if (currentClickedInteractable.CanPerformAnyAction)
                            {
                                if (currentClickedInteractable.CanPerformActionWithNoCost)
                                {

                                    m_MapController.Change(currentClickedInteractable.m_Tile, currentClickedInteractable.m_UnitInfo);
                                }
                                else if (currentClickedInteractable.CanPerformActionWithCost)
                                {
                                    TryShowActionsWithCost(currentClickedInteractable);
                                }
                            }
                            else
                            {
                                m_MapController.ClearSelection(() =>
                                {
                                    m_MapController.ToggleSingleTile(currentClickedInteractable.m_Tile);
                                });
                                m_InteractionData.ClearData();
                                m_InteractionData.m_Performer = currentClickedInteractable;
                                m_CombatUIController.ShowInteractions(ref m_InteractionData, SelectionType.UnitInfo);
                                return;
                            }
                            m_CombatUIController.ShowInteractions(ref m_InteractionData, SelectionType.UnitInfo);
                        }
                    }
                }
                else if (currentClickedInteractable.m_Tile.m_UnitInTile != null && currentClickedInteractable.m_Tile.m_UnitInTile.IsAlly(Alignment.ALLY))
                {
                    // With no performer yet, a tile holding an allied unit selects that unit and
                    // highlights only its tile; any other unit shows its enemy range and leaves
                    // nothing selected.
                    m_MapController.ClearSelection(() =>
                    {
                        m_MapController.ToggleSingleTile(currentClickedInteractable.m_Tile);
                    });
                    m_InteractionData.ClearData();
                    m_InteractionData.m_Performer = currentClickedInteractable;
                    m_CombatUIController.ShowInteractions(ref m_InteractionData, SelectionType.UnitInfo);
                }
                else
                {
                    TryToShowEnemyRange(currentClickedInteractable);
                    m_InteractionData.ClearData();
                }

            }
            else
            {
                currentClickedInteractable.HideTargetArrow();
                m_CombatUIController.ShowInteractions(ref m_InteractionData, SelectionType.UnitInfo);
            }
        }

        /// <summary>
        /// Hides the arrow on the given unit and shows one on the unit standing on the given tile,
        /// if any; either argument may be null.
        /// </summary>
        private void HandleTargetArrow(UnitController currentClickedInteractable, TileController lastTileClickedInteractable)
        {
            if (currentClickedInteractable != null)
                currentClickedInteractable.HideTargetArrow();
            if (lastTileClickedInteractable != null && lastTileClickedInteractable.HasUnit)
                lastTileClickedInteractable.m_UnitInTile.ShowTargetArrow();
        }

        /// <summary>
        /// Sets the receiver to the clicked unit's tile and shows its info. An auto with nobody
        /// inside only gets its own tile highlighted; any other unit has its threat range drawn.
        /// </summary>
        private void TryToShowEnemyRange(UnitController currentClickedInteractable)
        {
            m_InteractionData.m_Receiver = currentClickedInteractable.m_Tile;
            m_CombatUIController.ShowInteractions(ref m_InteractionData, SelectionType.UnitInfo);

            if (m_InteractionData.m_Receiver.m_UnitInTile.IsAuto)
            {
                AutoController auto = (AutoController)m_InteractionData.m_Receiver.m_UnitInTile;
                if (!auto.IsOccupied)
                {
                    m_MapController.ClearSelection(() =>
                    {
                        m_MapController.ToggleSingleTile(currentClickedInteractable.m_Tile);
                    });
                    return;
                }
            }
            m_MapController.ChangeToShowEnemy(currentClickedInteractable.m_Tile, currentClickedInteractable.m_UnitInfo);
        }

        /// <summary>
        /// Draws the unit's range, adds a wait option and opens the action choice, only if the unit
        /// can still take an action with a cost.
        /// </summary>
        private void TryShowActionsWithCost(UnitController currentClickedInteractable)
        {
            if (currentClickedInteractable.CanPerformActionWithCost)
            {
                m_MapController.ChangeRange(currentClickedInteractable.m_Tile, currentClickedInteractable.m_UnitInfo);
                m_InteractionData.AddWaitAction();
                PrecalculateValuesAndShowActions();
            }
        }
        /// <summary>
        /// The target arrow is shown on the unit at the previous receiver tile, and the tile is
        /// passed to the cheat helper. With a performer, a tile without an action cancels the
        /// selection; otherwise the receiver and a single action are set.
        /// </summary>
        private void HandleTileSelection(TileController currentClickedInteractable)
        {
            HandleTargetArrow(null, m_InteractionData.m_Receiver);
            m_CombatCheat.TileSelected(currentClickedInteractable);
            if (null != m_InteractionData.m_Performer)
            {
                if (currentClickedInteractable.m_CurrentAction == null)
                {
                    OnUnselectUnit(null);
                    return;
                }
                TileController start = m_InteractionData.m_Performer.m_Tile;
                Type type = currentClickedInteractable.m_CurrentAction;
                // Eject actions skip pathfinding and keep any path already stored; other actions
                // need a valid path, or the selection is cancelled.
                if (type != typeof(GameActions.EjectAction))
                {
                    List<TileController> path = m_MapController.FindValidPath(start, currentClickedInteractable, type);
                    if (path == null)
                    {
                        OnUnselectUnit(null);
                        return;
                    }
                    m_InteractionData.m_CurrentPath = path;
                }
                m_InteractionData.m_Actions.Clear();

                m_InteractionData.m_Receiver = currentClickedInteractable;
                m_InteractionData.m_Actions.Add(currentClickedInteractable.m_CurrentAction);
                PrecalculateValuesAndShowActions();
            }
            else
            {
                m_CombatUIController.UnselectUnits();
                // With no performer, a walkable tile is highlighted alone and its info shown; a
                // non-walkable tile only clears the single-tile highlight.
                if (currentClickedInteractable.IsWalkable)
                {
                    m_MapController.ClearSelection(() =>
                    {
                        m_MapController.ToggleSingleTile(currentClickedInteractable);
                    });
                    m_InteractionData.m_CurrentClickedInteractable = currentClickedInteractable;
                    m_CombatUIController.ShowInteractions(ref m_InteractionData, SelectionType.TileInfo);
                }
                else
                {
                    m_MapController.UnselectSingle();
                }
            }
        }
        #endregion

        #endregion

        #region MUSIC

        /// <summary>
        /// Looks in the "Combat" playlist for a song named after the act, e.g. "act_2", and swaps
        /// it into the first slot so the playlist starts with it. If no song matches, the order is
        /// left as is and the playlist starts from its current first entry.
        /// </summary>
        private void PlayCombatMusic()
        {
            var name = "act_" + m_MissionInfo.m_Data.m_ActData.m_ActNumber;
            for (int i = 0; i < DarkTonic.MasterAudio.MasterAudio.GrabPlaylist("Combat").MusicSettings.Count; i++)
            {
                if (DarkTonic.MasterAudio.MasterAudio.GrabPlaylist("Combat").MusicSettings[i].songName == name)
                {
                    if (i != 0)
                    {
                        var first = DarkTonic.MasterAudio.MasterAudio.GrabPlaylist("Combat").MusicSettings[0];
                        DarkTonic.MasterAudio.MasterAudio.GrabPlaylist("Combat").MusicSettings[0] = DarkTonic.MasterAudio.MasterAudio.GrabPlaylist("Combat").MusicSettings[i];
                        DarkTonic.MasterAudio.MasterAudio.GrabPlaylist("Combat").MusicSettings[i] = first;
                    }
                    break;
                }
            }
            DarkTonic.MasterAudio.MasterAudio.StartPlaylist("Combat");
        }

        #endregion

        #region ENCHANCES

        /// <summary>
        /// Starts the battle routine through EnableCombatActions only if it has not started yet;
        /// later calls do nothing.
        /// </summary>
        public void ReturnToMission()
        {
            if (!m_BattleStated)
                EnableCombatActions(null);
        }
        #endregion
    }
}
