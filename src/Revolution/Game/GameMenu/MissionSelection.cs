/*
 * Game state that brings up the mission-selection scene. With loading on (the default), a
 * coroutine shows the loading screen, loads the scene and passes its progress to the game manager,
 * then starts the menu playlist and calls OnSceneLoad. With loading off, OnSceneLoad runs at once.
 */
using TortaRia.Core.GenericStateMachine;
using Revolution.Game.GameMenu;
using System.Collections;
using UnityEngine;

namespace Revolution.Game.GameMenu
{
    public class MissionSelection : GameState
    {
        bool m_Loading;

        public MissionSelection(bool loading = true)
        {
            m_Loading = loading;
        }

        public override void Enter(GameEntity entity)
        {
            base.Enter(entity);

            if (m_Loading)
            {   
                m_GameManager.StartCoroutine(LoadRoutine());
            }
            else
            {
                OnSceneLoad();
            }
        }

        IEnumerator LoadRoutine()
        {
            m_GameManager.ShowLoading();
            // The 0.2 s pause falls between asking for the loading screen and starting the scene
            // load.
            yield return new WaitForSeconds(0.2f);
            // The completion lambda runs only once loading ends, so the music and OnSceneLoad wait
            // for the scene.
            m_GameManager.LoadScene("SCN_MissionSelection", OnUpdateLoading, () => {
                DarkTonic.MasterAudio.MasterAudio.StartPlaylist("Menu");
                DarkTonic.MasterAudio.MasterAudio.TriggerPlaylistClip("MenuPlaylistController", "slot_music");
                OnSceneLoad();
            });
        }

        void OnUpdateLoading(float progress)
        {
            m_GameManager.UpdateLoading(progress);
        }
    }
}
