/*
 * Game state that, on Enter, runs OnSceneLoad at once when it was built without mission info.
 * Otherwise it starts a coroutine on the game manager that shows loading, waits 0.2 seconds and
 * loads the mission's scene. That load passes progress to the loading display and calls
 * OnSceneLoad when it finishes.
 */
using TortaRia.Core.GenericStateMachine;
using Revolution.Game.Info;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Revolution.Game.GameMenu
{
    public class Combat : GameState
    {
        private MissionInfo m_MissionInfo;

        public Combat()
        {
        }
        public Combat(MissionInfo info)
        {
            m_MissionInfo = info;
        }

        public override void Enter(GameEntity entity)
        {
            base.Enter(entity);

            if (m_MissionInfo == null)
            {
                OnSceneLoad();
            }
            else
            {
                m_GameManager.StartCoroutine(LoadRoutine());
            }
        }

        private IEnumerator LoadRoutine()
        {
            m_GameManager.ShowLoading();

            yield return new WaitForSeconds(0.2f);

            m_GameManager.LoadScene(m_MissionInfo.m_Data.m_SceneToLoad, OnUpdateLoading, OnSceneLoad);
        }

        private void OnUpdateLoading(float progress)
        {
            m_GameManager.UpdateLoading(progress);
        }
    }
}
