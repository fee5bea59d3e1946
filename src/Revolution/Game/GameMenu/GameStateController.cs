/*
 * Scene-side counterpart of GameState, which sets m_GameEntity, calls Init and then registers and
 * unregisters messages.
 */
using UnityEngine;

namespace Revolution.Game.GameMenu {
    public abstract class GameStateController : MonoBehaviour {
        internal GameManager m_GameEntity;

        internal virtual void Init() {}
#region MessageHandling
        internal virtual void RegisterMessages() {}

        internal virtual void UnregisterMessages() { }
#endregion MessageHandling
    }
}
