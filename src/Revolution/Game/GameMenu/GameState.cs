/*
 * Base for menu-side game states: it keeps the GameManager and, after a scene has loaded, finds
 * that scene's GameStateController, gives it the manager, initialises it and registers its
 * messages; Exit unregisters them.
 */
using TortaRia.Core.GenericStateMachine;
using Revolution.Core;
using UnityEngine;

namespace Revolution.Game.GameMenu {
    public abstract class GameState : State {
        protected GameManager m_GameManager;
        protected GameStateController m_StateController;

        public override void Enter (GameEntity entity) {
            base.Enter (entity);
            m_GameManager = entity as GameManager;
        }

        protected virtual void OnSceneLoad() {
            m_StateController = UnityEngine.Object.FindObjectOfType<GameStateController>();
            // The entity is assigned before Init because controller Init code, such as
            // DeployController.GetData, uses m_GameEntity.
            m_StateController.m_GameEntity = m_GameManager;

            m_StateController.Init();

            // Registro de eventos
            m_StateController.RegisterMessages();
        }

        public override void Exit (GameEntity entity) {
            base.Exit (entity);

            // The controller is null if the state exits before its scene has finished loading.
            if (m_StateController != null) {
                m_StateController.UnregisterMessages ();
            }
        }
    }
}
