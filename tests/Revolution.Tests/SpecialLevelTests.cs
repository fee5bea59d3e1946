/*
 * Drives three special combat levels through CombatScene and checks how each one ends. Dialog
 * registers a localized one-line dialog as a resource, Trigger attaches it to an object, and
 * FinalScene adds a final level's win fork, win movie and hidden credits inside the battle build.
 * The final boss test kills a politician unit to wake an Oso, then kills the Oso and waits for
 * dialog, movie and credits before the map loads. The chapter 2 finale test checks movie, black
 * screen, dialog and credits with no result screen. The split level test checks that a win sends a
 * new MissionInfo to the next level's scene.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using Revolution.Game;
using Revolution.Game.Cinematics;
using Revolution.Game.Data;
using Revolution.Game.Dialog;
using Revolution.Game.GameActions;
using Revolution.Game.GameMenu;
using Revolution.Game.Info;
using Revolution.Game.Unit;
using Revolution.Host;
using Revolution.UI.GameCombat;
using TMPro;
using TortaRia.Core.Messaging;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using Xunit;

namespace Revolution.Tests
{
    /// <summary>
    /// Tests step the battle in frames or seconds and wait with Until, whose bool result fails the
    /// assertion when its limit runs out.
    /// </summary>
    public class SpecialLevelTests : EngineTest
    {
        /// <summary>
        /// Scene of the split level's next mission, registered by the split level test only.
        /// </summary>
        private const string NEXT_SCENE = "SCN_Mission_Next";

        /// <summary>An Oso: a piloted auto whose prefab holds an OsoController.</summary>
        private static CombatScene.UnitSpec Oso(string team, string role)
        {
            // Starts from an auto unit spec and sets its role and controller type on it.
            return CombatScene.Auto(team).With(u =>
            {
                u.Role = role;
                u.Controller = typeof(OsoController);
            });
        }

        /// <summary>
        /// Adds the term, builds a descriptor with one line and no follow-up dialog, and registers
        /// it under "DialogDescriptors/" + name so it can be loaded by name. The subtitle then
        /// shows the text without its bracketed first line.
        /// </summary>
        private static DialogDescriptor Dialog(string name, string key, string text)
        {
            LocalizationManager.AddTerm(key, text);
            DialogDescriptor dialog = ScriptableObject.CreateInstance<DialogDescriptor>();
            dialog.name = name;
            dialog.m_DialogName = name;
            dialog.m_NextDialogType = NextDialogType.None;
            dialog.m_Dialogs = new List<DialogInfo> { new DialogInfo { m_Key = key } };
            EngineLoop.RegisterResource("DialogDescriptors/" + name, dialog);
            return dialog;
        }

        /// <summary>
        /// Adds the trigger to the given object rather than creating a new one.
        /// </summary>
        private static DialogTriggerCustomEvent Trigger(GameObject go, DialogDescriptor dialog)
        {
            DialogTriggerCustomEvent trigger = go.AddComponent<DialogTriggerCustomEvent>();
            trigger.m_DialogDescriptor = dialog;
            return trigger;
        }

        /// <summary>
        /// What a final level's scene holds besides the battle (run inside its build): the win
        /// dialog on the combat controller's fork (mission 0 not gained), the level's win movie,
        /// and the credits screen, hidden.
        /// </summary>
        private static void FinalScene(DialogDescriptor win, string movie)
        {
            // Found by object name, so it relies on the battle build naming the combat object
            // "CombatController".
            GameObject combat = GameObject.Find("CombatController");
            OnMissionGainedConditionalTriggerFork fork = combat.AddComponent<OnMissionGainedConditionalTriggerFork>();
            // The gained branch is empty; only the not-gained branch carries the win dialog.
            SceneBuilder.Set(fork, "m_IfGained", new OnMissionGainedConditionalTriggerFork.DialogBranch());
            SceneBuilder.Set(fork, "m_IfNotGained", new OnMissionGainedConditionalTriggerFork.DialogBranch { m_DialogOnBattleWin = Trigger(combat, win) });

            CinematicData ending = ScriptableObject.CreateInstance<CinematicData>();
            ending.name = movie;
            // The cinematic is tied to the MissionData at index 1 of the slot's current phase.
            ending.m_Mission = GameManager.Instance.m_SaveManager.BindSlotData<PlayerInfo>("PlayerInfo").CurrentPhase.m_MissionsInfo[1].m_Data;
            // A WIN_LEVEL movie; its name is what MoviePlayed matches against.
            ending.m_Type = CinematicController.EventType.WIN_LEVEL;
            ending.m_cinematicType = CinematicData.CinematicType.Movie;
            // A 1-second clip and duration keep the movie short enough for the tests' frame
            // limits.
            ending.m_Movie = new VideoClip { length = 1 };
            ending.m_MovieDuration = 1;
            CinematicController cinematics = SceneBuilder.Create<CinematicController>("Cinematics");
            SceneBuilder.Set(cinematics, "m_Cinematics", new List<CinematicData> { ending });
            // Binds the saved sound data before the movie plays.
            VolumeHelper.SoundData = GameManager.Instance.SaveManager.BindData<SoundController.SoundData>("current_sound_data");

            ((GameObject)SceneBuilder.Get(combat.GetComponent<CombatController>(), "m_CreditsScreen")).SetActive(false);
        }

        private static bool MoviePlayed(string movie)
        {
            // A movie counts as played once a "cutscene_start" event with its name as scene_name
            // has been sent.
            return AnalyticsEvent.Sent.Any(e => e.Name == "cutscene_start" && (string)e.Parameters["scene_name"] == movie);
        }

        private static TextMeshProUGUI Subtitle(CombatScene.Battle b)
        {
            // Reaches the subtitle text through the dialog manager's subtitle controller, both
            // read by field name.
            return (TextMeshProUGUI)SceneBuilder.Get(SceneBuilder.Get(b.Game.DialogManager, "m_SubtitleController"), "m_SubtitleText");
        }

        [Fact]
        public void TheFinalBossWakesTheOsoWhenThePoliticianFallsAndItsDeathEndsWithTheDialogTheMovieAndTheCredits()
        {
            // The map scene holds only a controller; the test checks only that it is reached.
            EngineLoop.RegisterScene("SCN_MissionSelection", () => SceneBuilder.Create<NextSceneController>("Map"));
            LocalizationManager.AddLanguage("English");
            DialogDescriptor fall = Dialog("PoliticianFalls", "dlg_fall", "[Ana]\nHe is down.");
            DialogDescriptor awaken = Dialog("OsoAwakens", "dlg_awaken", "[Bo]\nThe Oso wakes!");
            DialogDescriptor win = Dialog("Ending", "dlg_end", "[Ana]\nIt is over.");
            CombatScene.Setup setup = new CombatScene.Setup();
            setup.Controller = typeof(CombatControllerFinalBoss);
            setup.Squad[4] = CombatScene.Soldier();
            // The soldier kills the politician on the player's turn; the Oso sleeps beside the
            // soldier and, once awake, attacks it.
            setup.Enemies.Add(new CombatScene.Enemy(MissionEndTests.Weak(CombatScene.Soldier("Republic")), 3, 2));
            // The Oso at (2, 1) is piloted and uses the attacker decisions once awake.
            setup.Enemies.Add(new CombatScene.Enemy(Oso("Republic", "AutoOsoBoss").With(u =>
            {
                u.Stats = new StatusSet(5, 0, 0, 3, 1, 10, 10);
                u.Decisions = AITests.Attacker();
            }), 2, 1) { Pilot = CombatScene.Pilot("Republic") });
            // Runs inside the battle build, so FinalScene and the boss fields are set before the
            // battle starts.
            setup.Configure = () =>
            {
                FinalScene(win, "FinalBossEnding");
                CombatControllerFinalBoss boss = Object.FindObjectOfType<CombatControllerFinalBoss>();
                // The politician is the library's "Republic/Soldier" data, which is the data the
                // weak enemy at (3, 2) uses.
                boss.m_Politician = ((UnitData[])SceneBuilder.Get(GameManager.Instance.UnitLibrary, "m_UnitData")).First(d => d.name == "Republic/Soldier");
                boss.m_DialogOnPoliticianDie = Trigger(boss.gameObject, fall);
                boss.m_DialogOnOsoAwaken = Trigger(boss.gameObject, awaken);
            };
            CombatScene.Battle b = CombatScene.Start(setup);
            CombatControllerFinalBoss boss = (CombatControllerFinalBoss)b.Combat;
            OsoController oso = CombatScene.Get<OsoController>(boss, "m_Oso");
            TextMeshProUGUI text = Subtitle(b);
            // The Oso starts inactive and is not on the grid.
            Assert.False(oso.gameObject.activeSelf);
            Assert.Null(b.UnitAt(2, 1));

            // Select soldier, tap target, press attack; the frame waits let each tap take effect.
            b.Tap(b.Squad(4));
            b.Frames(4);
            b.Tap(b.UnitAt(3, 2));
            b.Frames(2);
            Assert.True(b.Press(typeof(AttackAction)));
            // Both dialogs must appear in this order: first the fall, then the awakening.
            Assert.True(b.Until(() => text.text == "He is down.", 1200));
            Assert.True(b.Until(() => text.text == "The Oso wakes!", 1200));
            Assert.True(oso.gameObject.activeSelf);
            // Once awake, the Oso occupies its cell.
            Assert.Same(oso, b.UnitAt(2, 1));
            // Awake, the Oso is a target the goal waits for: no win yet, and the AI's turn comes
            // first, so the Oso hits the soldier (6, back 5) before the player's turn opens.
            Assert.True(b.Until(() => b.PlayerTurnOpen, 1200));
            Assert.True(oso.m_UnitInfo.m_Target);
            // After the AI turn, the soldier has 4 HP and the Oso 5.
            Assert.Equal((4, 5), (AITests.Hp(b.Squad(4)), AITests.Hp(oso)));
            MissionEndTests.NoExceptions();

            b.Tap(b.Squad(4));
            b.Frames(4);
            b.Tap(oso);
            b.Frames(2);
            Assert.True(b.Press(typeof(AttackAction)));
            // Killing the Oso plays the win dialog first, then the movie, then the credits.
            Assert.True(b.Until(() => text.text == "It is over.", 1200));
            Assert.True(b.Until(() => MoviePlayed("FinalBossEnding"), 1200));
            GameObject credits = (GameObject)SceneBuilder.Get(boss, "m_CreditsScreen");
            Assert.True(b.Until(() => credits.activeSelf, 600));
            b.Seconds(2);
            // The game stays in Combat while the credits show.
            Assert.IsType<Combat>(b.Game.GetCurrentState());
            // The credits end by hiding themselves; the game leaves for the map.
            credits.SetActive(false);
            // Hiding the credits is the step that sends the game to the map scene.
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SCN_MissionSelection", 120));
            Assert.IsType<MissionSelection>(b.Game.GetCurrentState());
            MissionEndTests.NoExceptions();
        }

        [Fact]
        public void TheSecondChaptersFinaleWinPlaysTheMovieTheEndingDialogAndTheCreditsThenOpensTheMap()
        {
            EngineLoop.RegisterScene("SCN_MissionSelection", () => SceneBuilder.Create<NextSceneController>("Map"));
            LocalizationManager.AddLanguage("English");
            DialogDescriptor win = Dialog("Ending", "dlg_end", "[Ana]\nThe end.");
            // A one-on-one battle shared with the mission end tests, run under the chapter 2
            // finale controller.
            CombatScene.Setup setup = MissionEndTests.OneOnOne();
            setup.Controller = typeof(CombatControllerFinalChapter2);
            setup.Configure = () =>
            {
                // Result screens are built so the test can show they stay hidden.
                MissionEndTests.BuildResultScreens();
                FinalScene(win, "Chapter2Ending");
                ((GameObject)SceneBuilder.Get(Object.FindObjectOfType<CombatControllerFinalChapter2>(), "m_BlackScreen")).SetActive(false);
            };
            CombatScene.Battle b = CombatScene.Start(setup);
            CombatControllerFinalChapter2 finale = (CombatControllerFinalChapter2)b.Combat;
            GameObject black = finale.m_BlackScreen;
            GameObject credits = finale.m_CreditsScreen;
            TextMeshProUGUI text = Subtitle(b);

            // The enemy attacks and falls to the counterattack: the goal is met.
            b.Click(b.Hud.TurnControl.m_EndTurn);
            // The movie plays before the ending dialog, with the black screen still off.
            Assert.True(b.Until(() => MoviePlayed("Chapter2Ending"), 3000));
            Assert.False(black.activeSelf);
            Assert.True(b.Until(() => text.text == "The end.", 600));
            // The black screen is on by the time the ending dialog shows.
            Assert.True(black.activeSelf);
            Assert.True(b.Until(() => credits.activeSelf, 600));
            b.Seconds(2);
            Assert.IsType<Combat>(b.Game.GetCurrentState());
            // The finale never shows the result screen.
            Assert.False(((CombatResultController)SceneBuilder.Get(b.Hud, "m_ResultController")).gameObject.activeSelf);
            // The mission's state stays AVAILABLE after the finale win.
            Assert.Equal(Revolution.Game.MissionSelection.MissionState.AVAILABLE, b.Mission.m_MissionState);
            // The credits end by hiding themselves; the game leaves for the map.
            credits.SetActive(false);
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SCN_MissionSelection", 120));
            Assert.IsType<MissionSelection>(b.Game.GetCurrentState());
            MissionEndTests.NoExceptions();
        }

        [Fact]
        public void ASplitLevelWinGoesStraightToItsNextLevelWithANewMissionInfo()
        {
            EngineLoop.RegisterScene(NEXT_SCENE, () => SceneBuilder.Create<NextSceneController>("Mission"));
            CombatScene.Setup setup = MissionEndTests.OneOnOne();
            setup.Controller = typeof(CombatControllerSplitLevel);
            // The level's Oso is the enemy's target, awake from the start: it attacks the soldier
            // and falls to the counterattack.
            setup.Enemies[0] = new CombatScene.Enemy(MissionEndTests.Weak(Oso("Republic", "AutoOsoBoss")).With(u => u.Decisions = AITests.Attacker()), 3, 2) { Pilot = CombatScene.Pilot("Republic") };
            CombatScene.Battle b = CombatScene.Start(setup);
            // The next level is given only an id and a scene to load.
            MissionData next = ScriptableObject.CreateInstance<MissionData>();
            next.m_MissionID = 2;
            next.m_SceneToLoad = NEXT_SCENE;
            ((CombatControllerSplitLevel)b.Combat).m_NextLevel = next;

            b.Click(b.Hud.TurnControl.m_EndTurn);
            CombatResultController result = (CombatResultController)SceneBuilder.Get(b.Hud, "m_ResultController");
            // The win still shows the result screen; the mission counts as accomplished with no
            // enemies left.
            Assert.True(b.Until(() => result.gameObject.activeSelf, 3000));
            MissionEndTests.NoExceptions();
            Assert.True(b.Mission.m_MissionAccomplished);
            Assert.Empty(b.Enemies);

            // No unit report: the first Next leaves for the next level.
            result.BtNextScreen();
            // The game stays in Combat while it moves to the next level's scene.
            Assert.IsType<Combat>(b.Game.GetCurrentState());
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == NEXT_SCENE, 120));
            // The queued MissionInfo carries id 2 and the next level's data, and is a different
            // object from the finished mission's.
            MissionInfo queued = (MissionInfo)MessagingManager.Instance.DequeueMessage("Data").m_Data;
            Assert.Equal((2, next), (queued.m_MissionID, queued.m_Data));
            Assert.NotSame(b.Mission, queued);
            MissionEndTests.NoExceptions();
        }
    }
}
