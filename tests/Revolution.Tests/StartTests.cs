/*
 * Boots the game, drives the engine loop until the menu scene is active, and checks the menu
 * state, music and hidden loading screen. It then dispatches a slot selection and checks that the
 * game moves to mission selection, shows the loading screen and loads that scene.
 */
using DarkTonic.MasterAudio;
using Revolution.Game;
using Revolution.Game.GameMenu;
using Revolution.Game.Messaging;
using Revolution.Host;
using TortaRia.Core.Messaging;
using TortaRia.Core.Messaging.EventSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Revolution.Tests
{
    public class StartTests : EngineTest
    {
        [Fact]
        public void TheGameStartsInTheMenuAndASelectedSlotMovesToMissionSelection()
        {
            // The mission selection scene is registered before booting, so the later load has a
            // scene to switch to.
            EngineLoop.RegisterScene("SCN_MissionSelection", () => new GameObject("map"));
            GameManager gameManager = Boot.Start();

            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SCN_Menu", 30));
            // One more step runs after the menu scene becomes active, before its state is checked.
            EngineLoop.Step();
            Assert.IsType<Menu>(gameManager.GetCurrentState());
            Assert.Equal("Menu", MasterAudio.CurrentPlaylist);
            GameObject loading = (GameObject)SceneBuilder.Get(gameManager, "m_LoadingScreen");
            Assert.False(loading.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);

            // The state is asserted without stepping the loop, so the switch to MissionSelection
            // must happen during the dispatch itself.
            MessagingManager.Instance.DispatchEvent("Menu", MenuEvent.SLOT_SELECTED, new SimpleEvent(0));

            Assert.IsType<MissionSelection>(gameManager.GetCurrentState());
            Assert.True(loading.activeSelf);
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SCN_MissionSelection", 60));
            // The same manager is still the singleton after the scene change.
            Assert.Same(gameManager, GameManager.Instance);
        }
    }
}
