/*
 * Runs the game from boot to the menu and checks what menu features do to the screen, the save
 * files, audio, localization, analytics, the store and the sign-in service. A later start over the
 * same data folder comes from EngineLoop.Reset followed by another MenuRun.Start, so a test can
 * check that what one run saved is back in the next. Save files are read back as JSON through
 * MenuRun.SavedFile, slot data from slotN.save and global data from game.save. MenuTests clears a
 * quitting flag after each test because the Exit test quits.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using GooglePlayGames;
using I2.Loc;
using Newtonsoft.Json.Linq;
using Revolution.Game;
using Revolution.Game.Back;
using Revolution.Game.GameMenu;
using Revolution.Game.Info;
using Revolution.Game.MissionSelection;
using Revolution.Game.SaveSystem;
using Revolution.Game.Shop;
using Revolution.Host;
using Revolution.UI.GameMenu;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Revolution.Tests
{
    /// <summary>
    /// Starts the game as the host does and runs it to the menu. A run after EngineLoop.Reset is
    /// the program's next start over the same data folder.
    /// </summary>
    internal static class MenuRun
    {
        public static GameManager Start()
        {
            // A mission selection scene that builds one object, so a slot click that loads it has
            // a scene to open.
            EngineLoop.RegisterScene("SCN_MissionSelection", () => new GameObject("map"));
            GameManager gameManager = Boot.Start();
            // Fails if the menu is not active within the limit of 60; the extra step gives the
            // menu one more frame.
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SCN_Menu", 60));
            EngineLoop.Step();
            // VolumeHelper binds its data once per process, in its static constructor; each start
            // here is a new process, so it binds this game's data as that constructor does.
            VolumeHelper.SoundData = gameManager.SaveManager.BindData<SoundController.SoundData>("current_sound_data");
            return gameManager;
        }

        public static JObject SavedFile(string name)
        {
            // Reads <name>.save from the data folder; the saved values sit under "m_Data".
            return JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, name + ".save")));
        }

        public static string Text(Component labelHolder)
        {
            // Text of the TextMeshProUGUI on the same object as the given component.
            return labelHolder.GetComponent<TextMeshProUGUI>().text;
        }
    }

    public class MenuTests : EngineTest
    {
        /// <summary>
        /// Application.Quit (the Exit job) flags the messaging singleton as quitting for the rest
        /// of the process; the next test is a new process.
        /// </summary>
        public override void Dispose()
        {
            // The base reset runs first, then the static flag is cleared through reflection
            // because it is private.
            base.Dispose();
            typeof(TortaRia.Core.Singleton<TortaRia.Core.Messaging.MessagingManager>)
                .GetField("m_IsApplicationQuitting", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, false);
        }

        private static GameManager StartWithActLabel()
        {
            LocalizationManager.AddLanguage("English");
            // A term with a format slot; the menu fills it with the slot's last chapter, giving
            // "Act 2" below.
            LocalizationManager.AddTerm("StartMenu/saveslot_act_label", "Act {0}");
            return MenuRun.Start();
        }

        [Fact]
        public void ANewGameIsSavedShownContinuedInTheNextRunAndDeleted()
        {
            GameManager gameManager = MenuRun.Start();
            // On a fresh data folder slot 1 shows its new-game face, not its continue face.
            SlotButton slot = Object.FindObjectOfType<GameSlotController>().m_SlotsButton[1];
            Assert.True(slot.m_NewGame.gameObject.activeSelf);
            Assert.False(slot.m_ContinueSlot.gameObject.activeSelf);

            // Clicking an empty slot creates slot1.save, loads it and enters mission selection.
            slot.GetComponent<Button>().onClick.Invoke();

            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "slot1.save")));
            Assert.Equal(1, gameManager.SaveManager.CurrentLoadedSlotIndex);
            Assert.IsType<MissionSelection>(gameManager.GetCurrentState());
            SlotInfo info = gameManager.SaveManager.CurrentSaveSlot;
            Assert.False(info.m_Empty);
            string createdAt = info.m_CreatedAt;
            Assert.NotEmpty(createdAt);
            // What mission selection keeps in the slot: the player's progress and the last mission.
            PlayerInfo player = gameManager.SaveManager.BindSlotData<PlayerInfo>("PlayerInfo");
            player.m_NeedToInitialize = false;
            player.m_Phases = new[] { new PhaseInfo { m_PhaseId = 1, m_CurrentCP = 120, m_MissionsInfo = new[] {
                new MissionInfo { m_MissionID = 0, m_MissionState = MissionState.DONE, m_StarsEarned = 3 },
                new MissionInfo { m_MissionID = 1, m_MissionState = MissionState.AVAILABLE } } } };
            player.SetLatestMissionPlayed(1);
            // The chapter and mission shown on the slot come from these two fields, not from
            // PlayerInfo.
            info.m_LastChapterID = 2;
            info.m_LastMissionID = 4;
            gameManager.SaveManager.SaveAll();

            EngineLoop.Reset();
            gameManager = StartWithActLabel();
            slot = Object.FindObjectOfType<GameSlotController>().m_SlotsButton[1];
            Assert.True(slot.m_ContinueSlot.gameObject.activeSelf);
            Assert.False(slot.m_NewGame.gameObject.activeSelf);
            // Chapter 2 fills "Act {0}"; mission 4 becomes level04 in the label's term.
            Assert.Equal("Act 2", slot.m_ActLabel.text);
            Assert.Equal("LevelNames-Chapter2/level04", slot.m_MissionDetailLabel.Term);

            slot.GetComponent<Button>().onClick.Invoke();

            info = gameManager.SaveManager.CurrentSaveSlot;
            // Continuing keeps the creation time and sets an update time.
            Assert.Equal(createdAt, info.m_CreatedAt);
            Assert.NotEmpty(info.m_LastUpdated);
            Assert.Equal(4, info.m_LastMissionID);
            player = gameManager.SaveManager.BindSlotData<PlayerInfo>("PlayerInfo");
            Assert.False(player.m_NeedToInitialize);
            Assert.Equal(120, player.CurrentPhase.m_CurrentCP);
            Assert.Equal(MissionState.DONE, player.CurrentPhase.m_MissionsInfo[0].m_MissionState);
            Assert.Equal(3, player.CurrentPhase.m_MissionsInfo[0].m_StarsEarned);
            Assert.Equal(1, player.GetLatestMissionPlayedInPhase().m_MissionID);
            // A second bind returns the same object, so every binder shares one instance.
            Assert.Same(player, gameManager.SaveManager.BindSlotData<PlayerInfo>("PlayerInfo"));

            EngineLoop.Reset();
            gameManager = StartWithActLabel();
            slot = Object.FindObjectOfType<GameSlotController>().m_SlotsButton[1];
            // Deleting needs the confirmation popup first.
            slot.ShowConfirmationPopup();
            Assert.True(slot.m_DeleteConfirmation.activeSelf);
            slot.ConfirmSlotDelete();
            // Thirty steps let whatever follows the confirmation finish before the checks.
            EngineLoop.Run(30);

            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "slot1.save")));
            Assert.True(gameManager.SaveManager.SaveSlots[1].m_Empty);
            // The slot list in game.save is updated too, not only the slot held in memory.
            Assert.True((bool)MenuRun.SavedFile("game")["m_Data"]["SaveSlots"][1]["m_Empty"]);
            Assert.True(slot.m_NewGame.gameObject.activeSelf);
            Assert.False(slot.m_ContinueSlot.gameObject.activeSelf);
            Assert.False(slot.m_DeleteConfirmation.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void BeforeASlotIsLoadedNothingIsSavedInASlotAndDeletingAnUnsavedSlotIsHarmless()
        {
            SaveManager saves = MenuRun.Start().SaveManager;

            // No slot is loaded after the boot alone.
            Assert.Null(saves.CurrentSaveSlot);
            saves.BindSlotData<AdManager.AdSeen>("AdSeen").m_SeenTimes = 3;
            saves.SaveAll();
            // Slot-bound data set with no slot loaded is written to no slot file.
            Assert.False(saves.SlotsSaveExists());

            // Deleting slot 2, never saved, raises nothing and leaves it empty.
            saves.DeleteSlotData(2);
            Assert.True(saves.SaveSlots[2].m_Empty);
            saves.LoadSlotData(2);
            // Loading slot 2 gives AdSeen its default, so the earlier 3 was kept nowhere.
            Assert.Equal(0, saves.BindSlotData<AdManager.AdSeen>("AdSeen").m_SeenTimes);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void DeletingTheGlobalDataAfterASlotSaveRemovesTheGameFileAndKeepsTheSlots()
        {
            SaveManager saves = MenuRun.Start().SaveManager;
            saves.LoadSlotData(0);
            saves.SaveAll();
            // Both the global save and the slot save run before the delete.
            saves.SaveSlotData();

            // Removes only the global data: game.save goes, slot0.save stays.
            saves.DeleteData();

            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "game.save")));
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "slot0.save")));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void SoundOptionsSetMasterAudioAndComeBackOnTheNextStart()
        {
            MenuRun.Start();
            // The audio manager is added after the boot; the SoundController created next works
            // through it.
            new GameObject("MasterAudio").AddComponent<MasterAudio>();
            SoundController sound = SceneBuilder.Create<SoundController>("SoundOptions");

            // Music volume drives the playlist master volume and SFX volume the master volume, as
            // the checks below read them.
            sound.UpdateMusicVolume(0.2f);
            sound.UpdateSFXVolume(0.7f);
            sound.UpdateMute(true);

            Assert.Equal(0.2f, MasterAudio.PlaylistMasterVolume);
            Assert.Equal(0.7f, MasterAudio.MasterVolumeLevel);
            Assert.True(MasterAudio.IsMuted);
            // While muted, the MuteOff button shows and MuteOn hides.
            Assert.False(((Button)SceneBuilder.Get(sound, "m_MuteOn")).gameObject.activeSelf);
            Assert.True(((Button)SceneBuilder.Get(sound, "m_MuteOff")).gameObject.activeSelf);
            // The values are already in game.save, with no explicit save call.
            Assert.Equal(0.7f, (float)MenuRun.SavedFile("game")["m_Data"]["current_sound_data"]["m_SFXVolume"]);

            EngineLoop.Reset();
            MenuRun.Start();
            new GameObject("MasterAudio").AddComponent<MasterAudio>();
            sound = SceneBuilder.Create<SoundController>("SoundOptions");

            // The new controller loads the saved values into its sliders and into MasterAudio.
            Assert.Equal(0.2f, ((Slider)SceneBuilder.Get(sound, "m_MusicSlider")).value);
            Assert.Equal(0.7f, ((Slider)SceneBuilder.Get(sound, "m_SFXSlider")).value);
            Assert.Equal(0.2f, MasterAudio.PlaylistMasterVolume);
            Assert.Equal(0.7f, MasterAudio.MasterVolumeLevel);
            Assert.True(MasterAudio.IsMuted);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheLanguageChangesIsReportedAndComesBackOnTheNextStart()
        {
            string[] languages = { "English", "Spanish", "French" };
            foreach (string language in languages)
            {
                // The list order sets the index: English 0, Spanish 1, French 2.
                LocalizationManager.AddLanguage(language);
            }
            MenuRun.Start();
            LanguageSelector selector = SceneBuilder.Create<LanguageSelector>("Language");
            Assert.Equal("English", LocalizationManager.CurrentLanguage);

            selector.NextLanguage();
            Assert.Equal("Spanish", LocalizationManager.CurrentLanguage);
            // From English, one step back wraps round to the last language, French.
            selector.PreviousLanguage();
            selector.PreviousLanguage();

            Assert.Equal("French", LocalizationManager.CurrentLanguage);
            Assert.Equal(2, (int)MenuRun.SavedFile("game")["m_Data"]["current_language_data"]["m_LanguageIndex"]);
            // One report precedes the three changes, then each change is reported with its new
            // language.
            Assert.Equal(new object[] { "English", "Spanish", "English", "French" },
                AnalyticsEvent.Sent.Where(e => e.Name == "Options_Language_Port").Select(e => e.Parameters["language"]));

            EngineLoop.Reset();
            foreach (string language in languages)
            {
                LocalizationManager.AddLanguage(language);
            }
            MenuRun.Start();
            // Creating the selector applies the saved language.
            SceneBuilder.Create<LanguageSelector>("Language");

            Assert.Equal("French", LocalizationManager.CurrentLanguage);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void MenuScreensAreReportedTheEulaIsBuiltCreditsPlayAndExitQuits()
        {
            LocalizationManager.AddLanguage("English");
            LocalizationManager.AddTerm("StartMenu/eula", "first line\nsecond line\nthird");
            MenuRun.Start();
            MainMenuController menu = null;
            SplitText eula = null;
            // The menu and its EULA text are built inside the loop's build, and the Step after it
            // runs them once.
            EngineLoop.Build(() =>
            {
                menu = SceneBuilder.Create<MainMenuController>("MainMenu");
                eula = SceneBuilder.Create<SplitText>("EULA", menu.transform);
                SceneBuilder.Set(eula, "m_Term", "StartMenu/eula");
                SceneBuilder.Set(eula, "m_TextPrefab", SceneBuilder.Prefab<TextMeshProUGUI>("EulaText"));
                // 22 characters is the limit for one text: "first line\nsecond line" is exactly
                // 22, so adding "\nthird" would pass it and "third" starts a new text.
                SceneBuilder.Set(eula, "m_MaxCharacters", 22);
                menu.m_EULAText = eula;
            });
            EngineLoop.Step();

            menu.EnterOptions();
            menu.EnterEULA();
            menu.EnterCredits();
            menu.EnterSlots();
            menu.OpenPurchaseScreen();

            // main_menu is reported before the calls, then one screen name per call, in call
            // order.
            Assert.Equal(new object[] { "main_menu", "main_menu_options", "main_menu_eula", "main_menu_credits", "main_menu_slots", "purchase_chapter" },
                AnalyticsEvent.Sent.Where(e => e.Name == "screen_visit").Select(e => e.Parameters["screen_name"]));
            Transform container = (Transform)SceneBuilder.Get(eula, "m_Container");
            Assert.Equal(new[] { "first line\nsecond line", "third" },
                Enumerable.Range(0, container.childCount).Select(i => container.GetChild(i).GetComponent<TextMeshProUGUI>().text));

            MoveCredits credits = SceneBuilder.Create<MoveCredits>("Credits");
            RectTransform content = (RectTransform)SceneBuilder.Get(credits, "m_RectTransform");
            ((RectTransform)SceneBuilder.Get(credits, "m_Canvas")).sizeDelta = new Vector2(100f, 600f);
            content.sizeDelta = new Vector2(100f, 2000f);
            SceneBuilder.Set(credits, "m_Duration", 1f);
            // Creating the credits starts the credits music.
            Assert.Equal("credits_music", MasterAudio.CurrentClip);
            credits.EnableMoviment();
            EngineLoop.Run(4);
            float start = content.anchoredPosition.y;
            EngineLoop.Run(70);

            // After four steps the content starts below the canvas; seventy steps later it has
            // scrolled past 1800.
            Assert.True(start < -500f);
            Assert.True(content.anchoredPosition.y > 1800f);
            MenuController menuController = Object.FindObjectOfType<MenuController>();
            menuController.StopCredits();
            // Stopping the credits goes back to the menu music.
            Assert.Equal("menu_music", MasterAudio.CurrentClip);

            menuController.Exit();
            // Exit ends with Application.IsQuitting set.
            Assert.True(Application.IsQuitting);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ChapterTwoIsBoughtOnlyWhenTheStoreAnswersPaid()
        {
            GameManager gameManager = MenuRun.Start();
            ShopController shop = gameManager.ShopController;
            UIPurchase ui = gameManager.GetComponentInChildren<UIPurchase>(true);
            Button buy = (Button)SceneBuilder.Get(ui, "m_BuyButton");

            shop.OpenShop();
            Assert.True(ui.gameObject.activeSelf);
            // The store's price text shows in the purchase screen.
            Assert.Equal("$1.99", ((TextMeshProUGUI)SceneBuilder.Get(ui, "m_PriceText")).text);
            // Without a paid answer from the store the buy fails and shows the error.
            buy.onClick.Invoke();

            Assert.True(((GameObject)SceneBuilder.Get(ui, "m_PurchaseFailError")).activeSelf);
            Assert.False(shop.HasChapterTwo);

            // From here on the store answers paid.
            Purchaser.AnswerPaidForTests();
            buy.onClick.Invoke();

            Assert.True(((GameObject)SceneBuilder.Get(ui, "m_SuccessPanel")).activeSelf);
            Assert.False(((GameObject)SceneBuilder.Get(ui, "m_PurchaseFailError")).activeSelf);
            // The chapter is owned and the flag is saved to game.save.
            Assert.True(shop.HasChapterTwo);
            Assert.True((bool)MenuRun.SavedFile("game")["m_Data"]["purchase_data"]["m_Purchased"]);

            EngineLoop.Reset();
            gameManager = MenuRun.Start();
            // The next start reads the saved flag.
            Assert.True(gameManager.ShopController.HasChapterTwo);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void EscapeClicksTheLastActiveBackButtonThenTheOneUnderIt()
        {
            MenuRun.Start();
            List<string> clicked = new List<string>();
            GameObject hidden = null;
            // Each button records its name when clicked; the last one built, Hidden, is kept so it
            // can be toggled.
            foreach (string name in new[] { "Options", "Credits", "Hidden" })
            {
                GameObject go = new GameObject(name);
                go.AddComponent<Button>().onClick.AddListener(() => clicked.Add(name));
                go.AddComponent<BackButton>();
                hidden = go;
            }
            // Hidden is switched off at once, so only Options and Credits answer Escape.
            hidden.SetActive(false);

            for (int i = 0; i < 3; i++)
            {
                // A press is a key-down step followed by a key-up step, repeated three times.
                Input.SetKey(KeyCode.Escape, true);
                EngineLoop.Step();
                Input.SetKey(KeyCode.Escape, false);
                EngineLoop.Step();
            }

            // The hidden one is passed over; a third Escape finds the stack empty.
            Assert.Equal(new[] { "Credits", "Options" }, clicked);

            // A flushed stack keeps the buttons: shown again, one answers Escape again.
            hidden.SetActive(true);
            // Hidden is active when the stack is flushed; switching it off and on afterwards is
            // what lets it answer the next Escape.
            GameManager.Instance.BackButton.Flush();
            EngineLoop.Step();
            hidden.SetActive(false);
            hidden.SetActive(true);
            Input.SetKey(KeyCode.Escape, true);
            EngineLoop.Step();
            Input.SetKey(KeyCode.Escape, false);
            EngineLoop.Step();
            // Hidden is the last one clicked, so it answered this Escape.
            Assert.Equal("Hidden", clicked.Last());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void PlayGamesLoginShowsConnectedReportsAchievementsAndLogsOut()
        {
            LocalizationManager.AddLanguage("English");
            LocalizationManager.AddTerm("StartMenu/google_play_login", "Sign in");
            LocalizationManager.AddTerm("StartMenu/google_play_connected", "Connected");
            GameManager gameManager = MenuRun.Start();
            PlayServicesLogin login = SceneBuilder.Create<PlayServicesLogin>("PlayLogin");
            Localize label = (Localize)SceneBuilder.Get(login, "m_ButtonLogin");
            // The login label needs a text component to show its translation.
            label.gameObject.AddComponent<TextMeshProUGUI>();
            Transform panel = (Transform)SceneBuilder.Get(login, "m_LoginPanel");
            // The login panel starts hidden, so the later check shows that it was opened.
            panel.gameObject.SetActive(false);
            EngineLoop.Step();
            Assert.Equal("Sign in", MenuRun.Text(label));
            // Signed out, achievements are not sent.
            gameManager.PlayService.ReportAchievement("early");
            Assert.Empty(PlayGamesPlatform.Instance.ReportedProgress);

            // The first press signs in and switches the label to Connected.
            login.LoginButton();
            Assert.True(gameManager.PlayService.Authenticated);
            Assert.Equal("Connected", MenuRun.Text(label));
            gameManager.PlayService.ReportAchievement("first_win");
            gameManager.PlayService.IncrementAchievement("veteran");
            gameManager.PlayService.IncrementAchievement("veteran");
            // Pressed again while signed in, the button opens the login panel.
            login.LoginButton();

            // The reported achievement holds this progress, and each increment adds one step.
            Assert.Equal(10000d, PlayGamesPlatform.Instance.ReportedProgress["first_win"]);
            Assert.Equal(2, PlayGamesPlatform.Instance.IncrementedSteps["veteran"]);
            Assert.True(panel.gameObject.activeSelf);

            // Logging out signs out and restores the sign-in label.
            login.LogOut();
            Assert.False(gameManager.PlayService.Authenticated);
            Assert.Equal("Sign in", MenuRun.Text(label));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
