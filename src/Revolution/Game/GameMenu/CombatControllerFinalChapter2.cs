/*
 * Ends the chapter with a win cinematic, a black screen and credits before returning to mission
 * selection. It also records the combat result with analytics and achievements. PassToNextTurn
 * sends a first met goal into Win instead of dispatching the result, and Win waits for the next
 * finished dialog before rolling credits.
 */
using TortaRia.Core.Messaging;
using TortaRia.Core.Messaging.EventSystem;
using Revolution.Game.Cinematics;
using Revolution.Game.Dialog;
using Revolution.Game.Messaging;
using Revolution.Game.Messaging.Event;
using System.Collections;
using UnityEngine;

namespace Revolution.Game.GameMenu
{
    public class CombatControllerFinalChapter2 : CombatController
    {
        public GameObject m_CreditsScreen;
        public GameObject m_BlackScreen;

        private void Win(DialogDescriptor descriptor)
        {
            GameManager.Instance.Cinematic.TriggerEvent(CinematicController.EventType.WIN_LEVEL, m_MissionInfo.m_Data, () =>
            {
                m_BlackScreen.SetActive(true);
                // CallWinRoutine is attached before OnBlatteWin is raised, so the next dialog to
                // finish, whatever starts it, leads to the credits. It detaches itself, so it runs
                // only once.
                GameManager.Instance.DialogManager.OnDialogFinished += CallWinRoutine;
                if (OnBlatteWin != null)
                {
                    OnBlatteWin();
                }
            });
        }

        private void CallWinRoutine(DialogDescriptor descriptor)
        {
            GameManager.Instance.DialogManager.OnDialogFinished -= CallWinRoutine;
            StartCoroutine(WinRoutine());
        }

        private IEnumerator WinRoutine()
        {
            m_CreditsScreen.SetActive(true);

            // The loop waits until the credits screen is deactivated elsewhere. Achievements are
            // given in OnCombatResultInteraction, not here.
            while (m_CreditsScreen.activeInHierarchy)
            {
                yield return new WaitForEndOfFrame();
            }

            GameManager.Instance.SoundManager.Clear();
            GameManager.Instance.SetState(new MissionSelection(true));
        }

        protected override IEnumerator PassToNextTurn()
        {
            // Waits on the inherited m_WaitForNextTurn before reading the goals.
            yield return m_WaitForNextTurn;
            Time.timeScale = 1;

            bool isWon = m_GoalController.Won();

            // A first met goal with an OnBlatteWin handler goes to Win, which checks the handler
            // again before raising it.
            if (!m_BattleWon && isWon && OnBlatteWin != null)
            {
                m_BattleWon = false;
                Win(null);
            }
            else
            if (isWon || Lost())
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

        protected override void OnCombatResultInteraction(SimpleEvent simpleEvent)
        {
            // Unity's object check is false for a missing or destroyed camera, so both calls are
            // skipped in that case.
            if (m_CameraController)
            {
                m_CameraController.StopCameraMotion();

                m_CameraController.LockNavigation();
            }

            m_MissionInfo.m_AlliesDefeated = m_PlayerController.DeadUnits;
            m_MissionInfo.m_EnemiesDefeated = m_AIController.DeadUnits;

            m_MissionInfo.m_AutosStolen = 0;
            m_MissionInfo.m_MissionState = Revolution.Game.MissionSelection.MissionState.AVAILABLE;

            // The result depends only on whether any player unit survives, not on the goal check.
            // Only a loss shows a screen here, the defeat screen.
            bool won = m_PlayerController.HasUnitsAlive();

            if (won)
            {
                GameManager.Instance.Analytics.StageWin(m_MissionInfo, PlayerInfo, IsRetakeMission, m_PlayerController.AllUnitsAlive);
            }
            else
            {
                GameManager.Instance.Analytics.StageLost(m_MissionInfo, PlayerInfo, IsRetakeMission, m_PlayerController.AllUnitsAlive);
                m_CombatHUD.ShowDefeat(m_MissionInfo);
            }

            DistributeAchievements(false);
        }

        private void ClearAutoInfos()
        {
            // Null deploy slots are skipped.
            foreach (var unitInfo in PlayerInfo.GetCurrentDeploy())
            {
                if (unitInfo != null)
                {
                    unitInfo.ClearAutoInfo();
                }
            }
        }

        public override void BtWin()
        {
            Win(null);
        }
    }
}
