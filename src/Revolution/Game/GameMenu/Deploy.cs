/*
 * A game state that shows the loading screen, waits 0.2 seconds, and then loads the SCN_Deploy
 * scene. It forwards progress to the loading display and hides it before OnSceneLoad runs.
 */
using TortaRia.Core.GenericStateMachine;
using System.Collections;
using UnityEngine;

namespace Revolution.Game.GameMenu
{
    public class Deploy : GameState
    {
        public override void Enter(GameEntity gameEntity)
        {
            base.Enter(gameEntity);

            GameManager.Instance.ShowLoading();

            m_GameManager.StartCoroutine(LoadRoutine());
        }

        private IEnumerator LoadRoutine()
        {
            m_GameManager.ShowLoading();
            yield return new WaitForSeconds(0.2F);
            m_GameManager.LoadScene("SCN_Deploy", OnUpdateLoading, () =>
            {
                m_GameManager.HideLoading();
                OnSceneLoad();
            });
        }

        /// <summary>
        /// Passed to LoadScene as the progress callback, it forwards each value unchanged.
        /// </summary>
        private void OnUpdateLoading(float progress)
        {
            m_GameManager.UpdateLoading(progress);
        }
    }
}
