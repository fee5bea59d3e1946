/*
 * Controller for the main menu scene: it starts the menu playlist on Init, and when the "Menu"
 * channel reports SLOT_SELECTED it moves the game to mission selection. It also exposes credits
 * and quit actions to the UI.
 */
using TortaRia.Core;
using TortaRia.Core.Messaging;
using DarkTonic.MasterAudio;
using Revolution.Core;
using Revolution.Game.Info;
using Revolution.Game.Messaging;
using Revolution.Game.Messaging.Event;
using Revolution.Game.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Revolution.Game.GameMenu {
    public class MenuController : GameStateController {
#region MessageHandling
        internal override void RegisterMessages() {
            MessagingManager manager = Singleton<MessagingManager>.Instance;

            manager.RegisterEvent("Menu", MenuEvent.SLOT_SELECTED, OnSlotSelected);
        }

        internal override void UnregisterMessages() {
            MessagingManager manager = Singleton<MessagingManager>.Instance;

            // Has to match the registration exactly, with the same channel, event and handler, to
            // remove it.
            manager.UnregisterEvent("Menu", MenuEvent.SLOT_SELECTED, OnSlotSelected);
        }
#endregion MessageHandling

        internal override void Init() {
            base.Init ();
            MasterAudio.StartPlaylist ("Menu");
        }

        private void OnSlotSelected(TortaRia.Core.Messaging.EventSystem.SimpleEvent simpleEvent) {
            // Sets the state to the next state
            GameManager.Instance.ChangeState (new MissionSelection(true));
        }

        public void PlayCredits() {
        }

        /// <summary>
        /// Stopping the credits restarts the menu music clip through the playlist controller.
        /// </summary>
        public void StopCredits() {
            PlayMenuMusic();
        }

        private void PlayMenuMusic() {
            MasterAudio.TriggerPlaylistClip ("MenuPlaylistController", "menu_music");
        }

        /// <summary>
        /// Application.Quit has no effect in the Unity editor.
        /// </summary>
        public void Exit() {
            Application.Quit ();
        }
    }
}
