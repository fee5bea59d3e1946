/*
 * Scripts a two-stage final battle. Init hides the Oso and blocks its tile; killing the politician
 * freezes turn passing and plays a dialog, and a timed coroutine then reveals and awakens the Oso.
 * Dialog-finished handlers chain the stages, and each detaches itself before acting so it runs
 * once. m_CanPassTurn blocks turn advancement from the politician's death until the Oso dialog
 * ends, and m_CanWin stops a met goal from ending the battle before then. Defeating the Oso leads
 * through the win cinematic and credits to mission selection.
 */
using TortaRia.Core.Messaging;
using TortaRia.Core.Messaging.EventSystem;
using DG.Tweening;
using Revolution.Game.Cinematics;
using Revolution.Game.Data;
using Revolution.Game.Dialog;
using Revolution.Game.Map;
using Revolution.Game.Messaging;
using Revolution.Game.Messaging.Event;
using Revolution.Game.Unit;
using System.Collections;
using UnityEngine;

namespace Revolution.Game.GameMenu
{
    public class CombatControllerFinalBoss : CombatController
    {
        [Header("Politician Step")]
        public DialogTriggerCustomEvent m_DialogOnPoliticianDie;
        public UnitData m_Politician;

        [Header("Oso Step")]
        public DialogTriggerCustomEvent m_DialogOnOsoAwaken;
        public GameObject m_CreditsScreen;

        private OsoController m_Oso;
        private bool m_CanWin;
        private bool m_CanPassTurn;
        private TileController m_OsoTile;

        internal override void Init()
        {
            base.Init();
            SearchOso();

            m_CanPassTurn = true;
        }

        /// <summary>
        /// FindObjectOfType returns only an active OsoController, so one must be active when Init
        /// runs. The tile is remembered before SetTile(null) detaches the unit, and its move cost
        /// stays -1 until OsoRoutine sets it back to 1.
        /// </summary>
        private void SearchOso()
        {
            m_Oso = FindObjectOfType<OsoController>();
            m_Oso.gameObject.SetActive(false);
            m_Oso.HideTargetArrow();
            m_Oso.m_UnitInfo.m_Target = false;
            m_OsoTile = m_Oso.m_Tile;
            m_Oso.SetTile(null);
            m_OsoTile.m_TileInfo.m_MoveCost = -1;
        }

        public override void CallUnitDiedEvent(UnitController unit)
        {
            base.CallUnitDiedEvent(unit);

            // On the politician's death, turn passing stops until OsoAwaken, and the dialog plays
            // only once the camera has reached the fallen unit.
            if (unit.m_UnitData == m_Politician)
            {
                m_CanPassTurn = false;
                GameManager.Instance.DialogManager.OnDialogFinished += PoliticianDied;
                m_CameraController.LockNavigation();
                m_CameraController.MoveTo(unit.m_Tile, () => m_DialogOnPoliticianDie.PlayDialog(2));
            }
            else
            if (unit == m_Oso)
            {
                // On the Oso's death, OnBlatteWin is raised directly, and Win then waits for the
                // next dialog to finish.
                m_BattleWon = false;
                OnBlatteWin();
                GameManager.Instance.DialogManager.OnDialogFinished += Win;
            }
        }

        private void Win(DialogDescriptor descriptor)
        {
            GameManager.Instance.DialogManager.OnDialogFinished -= Win;
            GameManager.Instance.Cinematic.TriggerEvent(CinematicController.EventType.WIN_LEVEL, m_MissionInfo.m_Data, () => StartCoroutine(WinRoutine()));
        }

        private IEnumerator WinRoutine()
        {
            m_CreditsScreen.SetActive(true);

            // The loop polls once per frame until something else deactivates the credits screen.
            // Only then are sound, achievements and the return to mission selection handled.
            while (m_CreditsScreen.activeInHierarchy)
            {
                yield return new WaitForEndOfFrame();
            }

            GameManager.Instance.SoundManager.Clear();
            DistributeAchievements(true);
            GameManager.Instance.SetState(new MissionSelection(true));
        }

        private void PoliticianDied(DialogDescriptor descriptor)
        {
            GameManager.Instance.DialogManager.OnDialogFinished -= PoliticianDied;
            StartCoroutine(OsoRoutine());
        }

        private IEnumerator OsoRoutine()
        {
            // The waits add up to seven seconds (1 + 1 + 1 + 3 + 1) before the awaken dialog
            // starts. WaitForSeconds follows Time.timeScale.
            yield return new WaitForSeconds(1);

            m_Oso.gameObject.SetActive(true);
            // The Oso joins the AI team as a target again and the goals are re-evaluated before it
            // is placed, so the new enemy counts toward the win condition.
            m_AIController.AddActiveUnit(m_Oso);
            m_Oso.m_UnitInfo.m_Target = true;
            m_GoalController.UpdateEvaluation(null);
            m_Oso.SetTile(m_OsoTile);
            m_OsoTile.m_TileInfo.m_MoveCost = 1;

            yield return new WaitForSeconds(1);

            m_CameraController.MoveTo(m_Oso.m_Tile, null);

            yield return new WaitForSeconds(1);

            m_Oso.Enable();

            yield return new WaitForSeconds(3);

            m_Oso.SetRedEyesActive(true);
            m_Oso.SetSecondOso();

            yield return new WaitForSeconds(1);

            GameManager.Instance.DialogManager.OnDialogFinished += OsoAwaken;
            m_DialogOnOsoAwaken.PlayDialog(0.5f);
        }

        private void OsoAwaken(DialogDescriptor descriptor)
        {
            GameManager.Instance.DialogManager.OnDialogFinished -= OsoAwaken;
            m_CombatHUD.gameObject.SetActive(true);
            m_CombatHUD.ShowUIMenuAndPassTurnButton();

            m_CanPassTurn = true;
            m_CanWin = true;

            StartEnemyTurn();
        }

        private void StartEnemyTurn()
        {
            m_CombatHUD.HideUIMenuAndPassTurnButton();
            m_CameraController.LockNavigation();

            m_CurrentTeam.ResetTeam();
            // The current team is reset and switched to the player's alignment before
            // PassToNextTurn advances the turn state machine from there.
            SetCurrentTeam(m_PlayerController.m_Alignment);

            ClearInteractionDataAndMapSelection();
            StartCoroutine(PassToNextTurn());
        }

        protected override void EnableCombatActions(DialogDescriptor descriptor)
        {
            if (!m_BattleStated)
            {
                IsTurnEnabled = true;
                m_BattleStated = true;

                StartCoroutine(OnBattleBeginRoutine());
            }
        }

        protected override void OnNextTurn()
        {
            // Calls are ignored while the Oso sequence runs; OnTeamFinished uses the same gate.
            if (!m_CanPassTurn)
            {
                return;
            }

            base.OnNextTurn();
        }

        protected override void OnTeamFinished(SimpleEvent simpleEvent)
        {
            if (!m_CanPassTurn)
            {
                return;
            }

            base.OnTeamFinished(simpleEvent);
        }

        protected override IEnumerator PassToNextTurn()
        {
            Time.timeScale = 1;

            bool won = m_GoalController.Won();

            // Goals met before the Oso has awakened neither end the battle nor advance the turn,
            // because the coroutine stops here.
            if (won && !m_CanWin)
            {
                yield break;
            }

            // Example: a win with m_BattleWon false and a handler attached takes this branch and
            // leaves m_BattleWon false. With no handler, a win or a loss dispatches the combat
            // result; otherwise the turn cycles on.
            if (!m_BattleWon && won && OnBlatteWin != null)
            {
                m_BattleWon = false;
                OnBlatteWin();
            }
            else
            if (won || Lost())
            {
                m_BattleWon = true;
                MessagingManager.Instance.DispatchEvent("GamePlay", CombatEvent.COMBAT_RESULT_FINISH_INTERACTION);
            }
            else
            {
                m_Turn.MoveToNextState();
                m_CombatUIController.ClearAll();
            }
        }

        public override void BtWin()
        {
            // Win ignores the descriptor, and detaching a handler that was never attached does
            // nothing. So this jumps straight to the win cinematic.
            Win(null);
        }
    }
}
