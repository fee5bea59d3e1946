/*
 * Menu state: the first entry in a run loads the menu scene directly, and later entries show the
 * loading screen, pass load progress to it, and hide it once the controller is set up.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

namespace Revolution.Game.GameMenu {
	public class Menu : GameState {
        /// <summary>
        /// Static, so it stays false for every later Menu instance once the first one has loaded.
        /// </summary>
        private static bool m_FirstMenu = true;

		public override void Enter (TortaRia.Core.GenericStateMachine.GameEntity entity)
		{
			base.Enter (entity);

            if (m_FirstMenu) {
                m_GameManager.LoadScene("SCN_Menu", OnSceneLoad);
                m_FirstMenu = false;
            } else {
                m_GameManager.StartCoroutine(LoadRoutine());
            }
        }

        private IEnumerator LoadRoutine() {
            m_GameManager.ShowLoading();
            yield return new WaitForSeconds(0.2f);
            // OnSceneLoad runs before HideLoading, so the controller is initialised while the
            // loading screen is still showing.
            m_GameManager.LoadScene("SCN_Menu", OnUpdateLoading, () => {
                OnSceneLoad();
                GameManager.Instance.HideLoading();
            });
        }

        private void OnUpdateLoading(float progress) {
            m_GameManager.UpdateLoading(progress);
        }
	}
}
