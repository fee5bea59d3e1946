using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using I2.Loc;
using Revolution.Game;
using Revolution.Game.Cinematics;
using Revolution.Game.Data;
using Revolution.Game.Dialog;
using Revolution.Game.GameActions;
using Revolution.Game.Info;
using Revolution.Game.MissionSelection;
using Revolution.Game.Rewards;
using Revolution.Game.Unit;
using Revolution.Host;
using Revolution.UI.GameCombat;
using Revolution.UI.GameDeploy;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Revolution.Tests
{
    public class DialogTests : EngineTest
    {
        /// <summary>
        /// A dialog asset as the game's Resources folder holds it: its name, its follow-up rule and
        /// its localization keys. It is registered under "DialogDescriptors" before the boot loads them.
        /// </summary>
        private static DialogDescriptor Dialog(string name, NextDialogType next, params string[] keys)
        {
            DialogDescriptor dialog = ScriptableObject.CreateInstance<DialogDescriptor>();
            dialog.name = name;
            dialog.m_DialogName = name;
            dialog.m_NextDialogType = next;
            dialog.m_Dialogs = keys.Select(k => new DialogInfo { m_Key = k }).ToList();
            EngineLoop.RegisterResource("DialogDescriptors/" + name, dialog);
            return dialog;
        }

        /// <summary>Boots the game up to the menu, where the test's own objects then stay.</summary>
        private static GameManager BootToMenu()
        {
            GameManager gameManager = Boot.Start();
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SCN_Menu", 30));
            EngineLoop.Step();
            return gameManager;
        }

        private static DialogTriggerCustomEvent Trigger(DialogDescriptor dialog, float delay)
        {
            DialogTriggerCustomEvent trigger = null;
            EngineLoop.Build(() =>
            {
                trigger = new GameObject("Trigger " + dialog.name).AddComponent<DialogTriggerCustomEvent>();
                trigger.m_DialogDescriptor = dialog;
                trigger.m_Time = delay;
            });
            EngineLoop.Step();
            return trigger;
        }

        /// <summary>
        /// The cast throws if the named field holds some other type.
        /// </summary>
        private static T Field<T>(object target, string field)
        {
            return (T)SceneBuilder.Get(target, field);
        }

        [Fact]
        public void ATriggeredDialogShowsItsLinesInTurnThenChainsToTheNextAndPlaysTheQueuedOne()
        {
            LocalizationManager.AddLanguage("English");
            // A blank line splits this term into two displayed lines; the test expects the first
            // under Ana and the second under Bo.
            LocalizationManager.AddTerm("dlg_intro", "[Ana]/{Bo}\nWe march tonight.\n\n[Bo]\nAt dawn.\n");
            LocalizationManager.AddTerm("dlg_reply", "[Ana]\nThen rest.");
            LocalizationManager.AddTerm("dlg_aside", "[Bo]\nHush.");
            DialogDescriptor intro = Dialog("Intro", NextDialogType.Next, "dlg_intro");
            // Reply is registered right after Intro, and Intro's Next rule follows the descriptor
            // loaded after it, so moving these three lines changes which dialog chains.
            DialogDescriptor reply = Dialog("Reply", NextDialogType.None, "dlg_reply");
            DialogDescriptor aside = Dialog("Aside", NextDialogType.None, "dlg_aside");
            DialogManager dialogs = BootToMenu().DialogManager;

            SubtitleController subtitles = Field<SubtitleController>(dialogs, "m_SubtitleController");
            GameObject panel = Field<GameObject>(subtitles, "m_SubtitlePanel");
            TextMeshProUGUI text = Field<TextMeshProUGUI>(subtitles, "m_SubtitleText");
            TextMeshProUGUI speaker = Field<TextMeshProUGUI>(subtitles, "m_CharacterNameText");
            Image portrait = Field<Image>(subtitles, "m_CharacterPortrait");
            Sprite ana = Resources.Load<Sprite>("Portraits/Ana");
            // Only Ana gets a profile, so the portrait shows for her line and is switched off for
            // Bo's.
            Field<List<DialogProfile>>(subtitles, "m_Profiles").Add(new DialogProfile { m_Name = "Ana", m_Sprite = ana });
            int starts = 0;
            List<DialogDescriptor> finished = new List<DialogDescriptor>();
            dialogs.OnDialogStart += () => starts++;
            dialogs.OnDialogFinished += finished.Add;

            // With a 1-second delay, 50 steps must still fall short of it and 70 steps must reach
            // it.
            Trigger(intro, 1f).PlayDialog();
            EngineLoop.Run(50);
            Assert.Equal(0, starts);
            Assert.False(panel.activeSelf);

            Assert.True(EngineLoop.RunUntil(() => starts == 1, 20));
            Assert.True(panel.activeSelf);
            Assert.Equal(("We march tonight.", "Ana"), (text.text, speaker.text));
            Assert.True(portrait.enabled);
            Assert.Same(ana, portrait.sprite);
            // A line stays up for at least 110 steps before the next one replaces it.
            EngineLoop.Run(110);
            Assert.Equal("We march tonight.", text.text);
            Assert.True(EngineLoop.RunUntil(() => text.text == "At dawn.", 20));
            Assert.Equal("Bo", speaker.text);
            Assert.False(portrait.enabled);

            // Intro's rule is Next: the descriptor loaded after it follows, and it is not finished yet.
            Assert.True(EngineLoop.RunUntil(() => starts == 2, 130));
            Assert.Equal("Then rest.", text.text);
            Assert.Empty(finished);

            // The queued dialog plays once Reply is over, and Reply's own finish is not lost.
            dialogs.PlayDialog(aside);
            Assert.Equal(2, starts);
            Assert.True(EngineLoop.RunUntil(() => starts == 3, 130));
            Assert.Equal(("Hush.", "Bo"), (text.text, speaker.text));
            // Reply is reported finished before Aside starts, and Intro never is.
            Assert.Equal(new[] { reply }, finished);
            Assert.True(EngineLoop.RunUntil(() => finished.Count > 1, 130));
            Assert.Equal(new[] { reply, aside }, finished);
            Assert.False(panel.activeSelf);
            // Nothing else is queued and Aside's rule is None, so no fourth start may happen.
            EngineLoop.Run(300);
            Assert.Equal(3, starts);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ASpecificFollowUpPlaysNextAndAKeyWithoutTextAddsNoLine()
        {
            LocalizationManager.AddLanguage("English");
            LocalizationManager.AddTerm("dlg_first", "[Ana]\nFirst.");
            LocalizationManager.AddTerm("dlg_second", "[Bo]\nSecond.");
            DialogDescriptor second = Dialog("Second", NextDialogType.None, "dlg_second");
            // The first key has no term, and the next assert sees "First." after a single step, so
            // a missing key yields no line rather than an empty one.
            DialogDescriptor first = Dialog("First", NextDialogType.Specific, "dlg_not_a_term", "dlg_first");
            first.m_NextDialog = second;
            DialogManager dialogs = BootToMenu().DialogManager;
            TextMeshProUGUI text = Field<TextMeshProUGUI>(Field<SubtitleController>(dialogs, "m_SubtitleController"), "m_SubtitleText");
            List<DialogDescriptor> finished = new List<DialogDescriptor>();
            dialogs.OnDialogFinished += finished.Add;

            Trigger(first, 0f).PlayDialog();
            EngineLoop.Step();
            Assert.Equal("First.", text.text);
            Assert.True(EngineLoop.RunUntil(() => text.text == "Second.", 130));
            Assert.True(EngineLoop.RunUntil(() => finished.Count > 0, 130));
            // Only the follow-up is reported finished; a dialog that hands over through Specific,
            // like one handing over through Next, never reports itself.
            Assert.Equal(new[] { second }, finished);
            Assert.Empty(EngineLoop.Exceptions);
        }

        #region Mission dialogs

        private static DialogTriggerCustomEvent TriggerOn(GameObject go, DialogDescriptor dialog)
        {
            DialogTriggerCustomEvent trigger = go.AddComponent<DialogTriggerCustomEvent>();
            trigger.m_DialogDescriptor = dialog;
            return trigger;
        }

        /// <summary>
        /// A battle (two soldiers, each beside a weak mercenary target) whose combat controller holds
        /// the fork over mission 0 with the given branches, as the mission scene would.
        /// </summary>
        private static CombatScene.Battle ForkBattle(bool missionGained, Action<GameObject, OnMissionGainedConditionalTriggerFork.DialogBranch> ifGained,
            Action<GameObject, OnMissionGainedConditionalTriggerFork.DialogBranch> ifNotGained)
        {
            // The battle is not run to the player's turn, so the opening dialog can be seen while
            // the turn is still closed.
            CombatScene.Setup setup = new CombatScene.Setup { RunToPlayerTurn = false };
            setup.Squad[2] = CombatScene.Soldier();
            setup.Squad[5] = CombatScene.Soldier();
            // Each mercenary is left with 3 HP so that the single attack in KillTheMercenary must
            // remove it.
            setup.Enemies.Add(new CombatScene.Enemy(CombatScene.Soldier("Mercenaries").With(u => u.Stats.m_Hp = 3), 4, 3));
            setup.Enemies.Add(new CombatScene.Enemy(CombatScene.Soldier("Mercenaries").With(u => u.Stats.m_Hp = 3), 4, 2));
            setup.Configure = () =>
            {
                MasterAudio.AddPlaylist("Combat", "act_0");
                // The result screen's expanded card, which the victory report instantiates.
                UnitCardExpanded expanded = SceneBuilder.Prefab<UnitCardExpanded>("UnitCardExpanded");
                expanded.gameObject.AddComponent<RectTransform>();
                SceneBuilder.Set(UnityEngine.Object.FindObjectOfType<UnitReportController>(), "m_ExpandedCardPrefab", expanded);
                if (missionGained)
                {
                    // Mission 0 marked DONE before the fork is added is what sends the fork down
                    // its gained branch.
                    GameManager.Instance.m_SaveManager.BindSlotData<PlayerInfo>("PlayerInfo").CurrentPhase.m_MissionsInfo[0].m_MissionState = MissionState.DONE;
                }
                GameObject combat = GameObject.Find("CombatController");
                OnMissionGainedConditionalTriggerFork fork = combat.AddComponent<OnMissionGainedConditionalTriggerFork>();
                OnMissionGainedConditionalTriggerFork.DialogBranch gained = new OnMissionGainedConditionalTriggerFork.DialogBranch();
                OnMissionGainedConditionalTriggerFork.DialogBranch notGained = new OnMissionGainedConditionalTriggerFork.DialogBranch();
                ifGained(combat, gained);
                ifNotGained(combat, notGained);
                SceneBuilder.Set(fork, "m_IfGained", gained);
                SceneBuilder.Set(fork, "m_IfNotGained", notGained);
            };
            CombatScene.Battle b = CombatScene.Start(setup);
            // Empty reward tables, so the win has no units to hand out.
            RewardUnitsPerActData rewards = ScriptableObject.CreateInstance<RewardUnitsPerActData>();
            rewards.m_UnitsLevelToSort = new RewardUnitLevel[0];
            rewards.m_UnitsToSort = new RewardUnitRole[0];
            b.Mission.m_Data.m_RewardData = rewards;
            return b;
        }

        /// <summary>The soldier of the deploy slot attacks the mercenary on the tile and kills it.</summary>
        private static void KillTheMercenary(CombatScene.Battle b, int slot, int x, int y)
        {
            b.Tap(b.Squad(slot));
            b.Frames(4);
            b.Tap(b.UnitAt(x, y));
            b.Frames(2);
            Assert.True(b.Press(typeof(AttackAction)));
            // Waiting for the team to go idle as well keeps the next tap from landing while the
            // attack is still running.
            Assert.True(b.Until(() => b.UnitAt(x, y) == null && !b.Combat.PlayerTeam.HasUnitPerformingAction(), 300));
        }

        [Fact]
        public void TheMissionsDialogsPlayAtBattleBeginAndOnTheWinAndTheBattleWaitsForThem()
        {
            LocalizationManager.AddLanguage("English");
            LocalizationManager.AddTerm("dlg_begin", "[Ana]\nForward!");
            LocalizationManager.AddTerm("dlg_win", "[Ana]\nVictory.");
            DialogDescriptor begin = Dialog("Begin", NextDialogType.None, "dlg_begin");
            DialogDescriptor win = Dialog("Win", NextDialogType.None, "dlg_win");
            CombatScene.Battle b = ForkBattle(false, (go, branch) => { }, (go, branch) =>
            {
                branch.m_DialogOnBattleBegin = TriggerOn(go, begin);
                branch.m_DialogOnBattleWin = TriggerOn(go, win);
            });
            DialogManager dialogs = b.Game.DialogManager;
            TextMeshProUGUI text = Field<TextMeshProUGUI>(Field<SubtitleController>(dialogs, "m_SubtitleController"), "m_SubtitleText");
            List<DialogDescriptor> finished = new List<DialogDescriptor>();
            dialogs.OnDialogFinished += finished.Add;

            Assert.True(b.Until(() => text.text == "Forward!", 600));
            // The HUD stays hidden while the opening dialog plays, and the turn opens only after
            // that dialog has finished.
            Assert.False(b.Hud.gameObject.activeSelf);
            Assert.True(b.Until(() => b.PlayerTurnOpen, 600));
            Assert.Equal(new[] { begin }, finished);
            Assert.True(b.Hud.gameObject.activeSelf);

            // A first kill plays nothing and leaves the turn with the player.
            KillTheMercenary(b, 2, 4, 3);
            // Killing only one of the two mercenaries does not win, so no win dialog plays and the
            // turn stays open.
            Assert.True(b.PlayerTurnOpen);
            Assert.Equal(new[] { begin }, finished);
            KillTheMercenary(b, 5, 4, 2);
            Assert.True(b.Until(() => text.text == "Victory.", 300));
            // The win dialog holds the result back: the mission counts as accomplished only once
            // the dialog is over.
            Assert.False(b.Mission.m_MissionAccomplished);
            Assert.True(b.Until(() => b.Mission.m_MissionAccomplished, 600));
            Assert.Equal(new[] { begin, win }, finished);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AGainedMissionTakesTheOtherBranchAndAWinWithNoDialogGoesStraightToTheResult()
        {
            LocalizationManager.AddLanguage("English");
            LocalizationManager.AddTerm("dlg_first", "[Ana]\nForward!");
            LocalizationManager.AddTerm("dlg_again", "[Ana]\nAgain, then.");
            DialogDescriptor first = Dialog("First", NextDialogType.None, "dlg_first");
            DialogDescriptor again = Dialog("Again", NextDialogType.None, "dlg_again");
            // The not-gained branch uses dialogs of its own, so taking the wrong branch shows the
            // wrong text or an extra start.
            CombatScene.Battle b = ForkBattle(true,
                (go, branch) => branch.m_DialogOnBattleBegin = TriggerOn(go, again),
                (go, branch) =>
                {
                    branch.m_DialogOnBattleBegin = TriggerOn(go, first);
                    branch.m_DialogOnBattleWin = TriggerOn(go, first);
                });
            int starts = 0;
            b.Game.DialogManager.OnDialogStart += () => starts++;
            TextMeshProUGUI text = Field<TextMeshProUGUI>(Field<SubtitleController>(b.Game.DialogManager, "m_SubtitleController"), "m_SubtitleText");

            Assert.True(b.Until(() => b.PlayerTurnOpen, 900));
            Assert.Equal((1, "Again, then."), (starts, text.text));
            KillTheMercenary(b, 2, 4, 3);
            KillTheMercenary(b, 5, 4, 2);
            Assert.True(b.Until(() => b.Mission.m_MissionAccomplished, 600));
            // The gained branch has no win dialog, so the win reaches the result without any
            // further start.
            Assert.Equal(1, starts);
            Assert.Empty(EngineLoop.Exceptions);
        }

        #endregion

        #region Cinematics

        private static CinematicData CinematicFor(MissionData mission, CinematicController.EventType type, Cinematic prefab)
        {
            CinematicData data = ScriptableObject.CreateInstance<CinematicData>();
            // The name becomes the skip report's scene_name: WIN_LEVEL with prefab "Outro" gives
            // "WIN_LEVEL Outro"; a prefab-less entry is named "<type> movie".
            data.name = type + (prefab != null ? " " + prefab.name : " movie");
            data.m_Mission = mission;
            data.m_Type = type;
            data.m_CinematicPrefab = prefab;
            return data;
        }

        /// <summary>An in-game cinematic prefab: its animator, a load screen and a video child of the given length.</summary>
        private static Cinematic CinematicPrefab(string name, double seconds)
        {
            Cinematic prefab = SceneBuilder.Prefab<Cinematic>(name);
            EngineLoop.Build(() =>
            {
                prefab.gameObject.AddComponent<Animator>();
                GameObject video = new GameObject("Video");
                video.transform.SetParent(prefab.transform, false);
                VideoPlayer player = video.AddComponent<VideoPlayer>();
                // The clip must not start on instantiation; playback is left to the cinematic.
                player.playOnAwake = false;
                player.clip = new VideoClip { length = seconds };
            });
            return prefab;
        }

        private static CinematicController CinematicScene(params CinematicData[] cinematics)
        {
            BootToMenu();
            // VolumeHelper binds the sound settings once per process; a fresh start binds this game's.
            VolumeHelper.SoundData = GameManager.Instance.SaveManager.BindData<SoundController.SoundData>("current_sound_data");
            CinematicController controller = null;
            EngineLoop.Build(() =>
            {
                new GameObject("Main Camera").AddComponent<Camera>();
                controller = new GameObject("Cinematics").AddComponent<CinematicController>();
                SceneBuilder.Set(controller, "m_Cinematics", cinematics.ToList());
            });
            return controller;
        }

        [Fact]
        public void ACinematicEventPlaysTheMissionsChainedPrefabsOrItsMovieWithTheMusicDownThenCallsBack()
        {
            MissionData mission = ScriptableObject.CreateInstance<MissionData>();
            CinematicData intro = CinematicFor(mission, CinematicController.EventType.MAP_SELECTION, CinematicPrefab("Intro", 1.0));
            // Intro2 is chained after Intro; the callback must wait for the end of the whole
            // chain, not of the first prefab.
            intro.m_StartNext = CinematicFor(mission, CinematicController.EventType.MAP_SELECTION, CinematicPrefab("Intro2", 1.5));
            CinematicData movie = CinematicFor(mission, CinematicController.EventType.AFTER_DEPLOY, null);
            movie.m_cinematicType = CinematicData.CinematicType.Movie;
            movie.m_Movie = new VideoClip { length = 3 };
            // The clip is 3 seconds long: after 170 steps no callback has come yet, and it arrives
            // within 20 more.
            movie.m_MovieDuration = 3;
            CinematicController controller = CinematicScene(intro, movie);
            Assert.Same(controller, GameManager.Instance.Cinematic);
            int calledBack = 0;

            GameManager.Instance.Cinematic.TriggerEvent(CinematicController.EventType.MAP_SELECTION, mission, () => calledBack++);
            Cinematic first = UnityEngine.Object.FindObjectOfType<Cinematic>();
            GameObject loadScreen = first.m_loadscreen;
            Assert.True(EngineLoop.RunUntil(() => !loadScreen.activeSelf, 10));
            EngineLoop.Run(15);
            // The playlist is brought down to 0 while a cinematic runs and is back at 1 some steps
            // after the callback.
            Assert.Equal(0f, MasterAudio.PlaylistVolume);
            Assert.True(EngineLoop.RunUntil(() => first == null, 70));
            Assert.Equal(0, calledBack);
            Cinematic second = UnityEngine.Object.FindObjectOfType<Cinematic>();
            Assert.StartsWith("Intro2", second.name);
            Assert.True(EngineLoop.RunUntil(() => calledBack == 1, 100));
            Assert.True(second == null);
            EngineLoop.Run(40);
            Assert.Equal(1f, MasterAudio.PlaylistVolume);

            GameManager.Instance.Cinematic.TriggerEvent(CinematicController.EventType.AFTER_DEPLOY, mission, () => calledBack++);
            EngineLoop.Run(30);
            VideoPlayer player = UnityEngine.Object.FindObjectOfType<VideoPlayer>();
            Assert.True(player.isPlaying);
            Assert.Same(movie.m_Movie, player.clip);
            // A movie mutes MasterAudio as a whole, on top of lowering the playlist.
            Assert.True(MasterAudio.IsMuted);
            Assert.Equal(0f, MasterAudio.PlaylistVolume);
            Assert.Equal("cutscene_start", AnalyticsEvent.Sent.Last().Name);
            EngineLoop.Run(140);
            Assert.Equal(1, calledBack);
            Assert.True(EngineLoop.RunUntil(() => calledBack == 2, 20));
            Assert.False(MasterAudio.IsMuted);
            EngineLoop.Run(40);
            Assert.Equal(1f, MasterAudio.PlaylistVolume);
            Assert.Null(UnityEngine.Object.FindObjectOfType<VideoPlayer>());
            // A movie that plays to its end reports a start but never a skip.
            Assert.DoesNotContain(AnalyticsEvent.Sent, e => e.Name == "cutscene_skip");
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void SkippingACinematicEndsItAtOnceAndReportsTheSkipAndAnEventWithNoCinematicCallsBackAtOnce()
        {
            MissionData mission = ScriptableObject.CreateInstance<MissionData>();
            CinematicScene(CinematicFor(mission, CinematicController.EventType.WIN_LEVEL, CinematicPrefab("Outro", 10)));
            int calledBack = 0;

            // This scene has no AFTER_DEPLOY cinematic for the mission, so the callback runs
            // inside TriggerEvent.
            GameManager.Instance.Cinematic.TriggerEvent(CinematicController.EventType.AFTER_DEPLOY, mission, () => calledBack++);
            Assert.Equal(1, calledBack);

            GameManager.Instance.Cinematic.TriggerEvent(CinematicController.EventType.WIN_LEVEL, mission, () => calledBack++);
            Cinematic outro = UnityEngine.Object.FindObjectOfType<Cinematic>();
            EngineLoop.Run(60);
            Assert.Equal(0f, MasterAudio.PlaylistVolume);
            // Finishing early calls back synchronously and reports the skip at once.
            outro.Finish();
            Assert.Equal(2, calledBack);
            SentAnalyticsEvent skip = AnalyticsEvent.Sent.Last();
            Assert.Equal(("cutscene_skip", (object)"WIN_LEVEL Outro"), (skip.Name, skip.Parameters["scene_name"]));
            EngineLoop.Run(40);
            Assert.True(outro == null);
            Assert.Equal(1f, MasterAudio.PlaylistVolume);
            // The 10-second clip's natural end must not call back a second time after the skip.
            EngineLoop.Run(700);
            Assert.Equal(2, calledBack);
            Assert.Empty(EngineLoop.Exceptions);
        }

        #endregion
    }
}
