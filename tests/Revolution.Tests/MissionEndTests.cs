/*
 * Tests how a combat mission ends by playing short scripted battles: wins, a defeat, a retreat, a
 * supremacy goal, retakes, a stolen auto and the rewarded-ad prize. Each test builds a
 * CombatScene.Setup, usually from OneOnOne, whose Configure hook installs the result screens while
 * the scene is built. It starts the battle, sets mission data such as prizes afterwards, then ends
 * the player's turn so that the enemy's attack and the counterattack decide the battle. The
 * assertions read private fields through SceneBuilder.Get, following the chain from the HUD to the
 * result controller to the unit report. They also check the phase info, the raw saved slot text,
 * the audio playlist and the analytics events.
 */
using System.IO;
using System.Linq;
using Revolution.Game;
using Revolution.Game.Data;
using Revolution.Game.Data.Mission;
using Revolution.Game.GameActions;
using Revolution.Game.GameMenu;
using Revolution.Game.Info;
using Revolution.Game.Messaging;
using Revolution.Game.MissionSelection;
using Revolution.Game.Rewards;
using Revolution.Game.UI;
using Revolution.Game.Unit;
using Revolution.Host;
using Revolution.UI.GameCombat;
using Revolution.UI.GameDeploy;
using TMPro;
using TortaRia.Core.Messaging;
using TortaRia.Core.Messaging.EventSystem;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Revolution.Tests
{
    /// <summary>
    /// SavedSlot reads DataFolder, an inherited member, because the class declares no field of that
    /// name.
    /// </summary>
    public class MissionEndTests : EngineTest
    {
        /// <summary>
        /// SetPrizes puts this into the mission's m_CPPrize. The victory test then expects CP to
        /// rise by 25 and the report to show "+25". The ad test expects "+65", this prize plus
        /// AD_CP.
        /// </summary>
        private const int CP_PRIZE = 25;
        /// <summary>
        /// Extra CP from the ad prize. It is added on top of CP_PRIZE in the unit report's total,
        /// but only this amount is added to the CP saved after the ad.
        /// </summary>
        private const int AD_CP = 40;

        /// <summary>
        /// The result screens as the combat scene holds them (run inside its build): the unit
        /// report's card prefab (a tappable card) and expanded card prefab, its rank stars, and the
        /// result panel and ad offer hidden until the battle ends.
        /// </summary>
        internal static void BuildResultScreens()
        {
            // Runs during the scene build through Setup.Configure, so the controller is found in
            // the freshly built combat scene before any battle logic starts.
            UnitReportController report = Object.FindObjectOfType<UnitReportController>();
            UnitReportCard card = SceneBuilder.Prefab<UnitReportCard>("UnitReportCard");
            // The card gets a Button so that a test can tap it by invoking onClick, as the victory
            // test does on the medic card.
            SceneBuilder.Add<Button>(card.gameObject);
            // The unit name text gets a Localize component beside its TextMeshProUGUI.
            SceneBuilder.Add<I2.Loc.Localize>(((TextMeshProUGUI)SceneBuilder.Get(card, "m_UnitName")).gameObject);
            SceneBuilder.Set(report, "m_UnitReportCardsPrefab", card);
            UnitCardExpanded expanded = SceneBuilder.Prefab<UnitCardExpanded>("UnitCardExpanded");
            // The expanded card prefab gets a RectTransform added to its object.
            expanded.gameObject.AddComponent<RectTransform>();
            SceneBuilder.Set(report, "m_ExpandedCardPrefab", expanded);
            // The three star sprites are loaded from Resources by name, in rank order, so that
            // index 0 is Rank1.
            SceneBuilder.Set(report, "m_RankStars", new[] { "Rank1", "Rank2", "Rank3" }.Select(Resources.Load<Sprite>).ToArray());
            // A linear curve from (0,0) to (1,1), so the total CP animation is set to a straight
            // line.
            SceneBuilder.Set(report, "m_TotalCpAnimationCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
            ((GameObject)SceneBuilder.Get(report, "m_AdRequestPanel")).SetActive(false);
            // The result panel starts inactive, so EndTurnUntilResult can detect the end of the
            // battle by waiting for it to become active.
            Object.FindObjectOfType<CombatResultController>().gameObject.SetActive(false);
        }

        /// <summary>
        /// One player soldier (deploy slot 4, tile 2,2) beside an enemy target with 1 HP (3,2) that
        /// attacks on the enemy's turn and falls to the counterattack.
        /// </summary>
        internal static CombatScene.Setup OneOnOne()
        {
            // Squad index 4 is the deploy slot. The tests later address the unit through
            // b.Squad(4) and GetCurrentDeploy()[4].
            var setup = new CombatScene.Setup();
            setup.Squad[4] = CombatScene.Soldier();
            // The enemy gets Weak stats and attacker decisions. It strikes on the enemy turn, and
            // the player's counterattack then ends the battle.
            setup.Enemies.Add(new CombatScene.Enemy(Weak(CombatScene.Soldier("Republic")).With(u => u.Decisions = AITests.Attacker()), 3, 2));
            // Adds a medic spec to the setup's extra data; the victory tests expect a level 2
            // medic reward.
            setup.ExtraData.Add(CombatScene.Medic());
            // The result screens are installed as part of the scene build, before
            // CombatScene.Start returns.
            setup.Configure = BuildResultScreens;
            return setup;
        }

        /// <summary>
        /// Replaces the unit's whole stat set with one fixed StatusSet. The defeat test gives it to
        /// the player's soldier so that the unweakened enemy wins.
        /// </summary>
        internal static CombatScene.UnitSpec Weak(CombatScene.UnitSpec unit)
        {
            return unit.With(u => u.Stats = new StatusSet(5, 0, 0, 3, 1, 1, 10));
        }

        /// <summary>
        /// Maps a team name to its layer number through the game's team layer manager. RewardTable
        /// and the ad prize use it to fill m_Team.
        /// </summary>
        private static int Layer(string team) { return GameManager.Instance.TeamLayerManager.NameToLayer(team); }

        /// <summary>
        /// Same lookup for role names, used for m_Role in reward tables and ad prizes.
        /// </summary>
        private static int Role(string role) { return GameManager.Instance.RoleLayerManager.NameToLayer(role); }

        private static string Describe(UnitInfo unit)
        {
            // Builds "Team/Role/Level" from the layer names and the current level, for example
            // "Sovereigns/Medic/2". Tests compare these strings with their expected lists.
            return GameManager.Instance.TeamLayerManager.LayerToName(unit.m_Team) + "/" + GameManager.Instance.RoleLayerManager.LayerToName(unit.m_Role) + "/" + unit.m_CurrentLevel;
        }

        /// <summary>
        /// Pairs roles[i] with roleWeights[i], so both arrays must have the same length. Every
        /// entry is a Sovereigns unit.
        /// </summary>
        private static RewardUnitsPerActData RewardTable(float[] roleWeights, string[] roles, int unitsPerRetake = 2)
        {
            RewardUnitsPerActData table = ScriptableObject.CreateInstance<RewardUnitsPerActData>();
            table.m_UnitsToSort = roles.Select((r, i) => new RewardUnitRole { m_Role = Role(r), m_Team = Layer("Sovereigns"), m_Percent = roleWeights[i] }).ToArray();
            // Level 1 has weight 0 and level 2 has weight 1. So every unit drawn from this table
            // is expected at level 2, as the victory test's "Sovereigns/Medic/2" shows.
            table.m_UnitsLevelToSort = new[] { new RewardUnitLevel { m_Level = 1, m_Percent = 0f }, new RewardUnitLevel { m_Level = 2, m_Percent = 1f } };
            // Defaults to 2 when unitsPerRetake is not given. The retake test passes 3 or 4 for
            // the mission's own table.
            table.m_UnitsPerRetake = unitsPerRetake;
            return table;
        }

        /// <summary>
        /// The mission's prizes: CP, the missions it opens and its reward table, where only a
        /// level 2 medic has weight.
        /// </summary>
        private static void SetPrizes(CombatScene.Battle b)
        {
            // Soldier has weight 0 and Medic weight 1, so the win is expected to add exactly one
            // medic.
            b.Mission.m_Data.m_RewardData = RewardTable(new[] { 0f, 1f }, new[] { "Soldier", "Medic" });
            b.Mission.m_Data.m_CPPrize = CP_PRIZE;
            // The victory test expects missions 2 and 3 to be AVAILABLE after the win.
            b.Mission.m_Data.m_MissionsToEnable = new[] { 2, 3 };
        }

        internal static void NoExceptions()
        {
            // The failure message joins every exception the engine loop caught, separated by
            // "----" lines, so one failed assert shows them all.
            Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n----\n", EngineLoop.Exceptions.Select(e => "" + e)));
        }

        private static CombatResultController Result(CombatScene.Battle b)
        {
            // Reaches the result controller through the HUD's private m_ResultController. Report,
            // Cards and AdOffer all start from here.
            return (CombatResultController)SceneBuilder.Get(b.Hud, "m_ResultController");
        }

        private static UnitReportController Report(CombatScene.Battle b)
        {
            return (UnitReportController)SceneBuilder.Get(Result(b), "m_UnitReportController");
        }

        private static UnitReportCard[] Cards(CombatScene.Battle b)
        {
            // Cards are searched under the report's m_CardsParent in hierarchy order. The tests
            // rely on this order matching the order in which units were added.
            return ((GameObject)SceneBuilder.Get(Report(b), "m_CardsParent")).GetComponentsInChildren<UnitReportCard>();
        }

        private static GameObject AdOffer(CombatScene.Battle b)
        {
            return (GameObject)SceneBuilder.Get(Report(b), "m_AdRequestPanel");
        }

        private static string SavedSlot()
        {
            // Single throws unless exactly one file name in DataFolder starts with "slot0". The
            // text is read raw so that tests can search it for JSON fragments.
            return File.ReadAllText(Directory.GetFiles(DataFolder).Single(f => Path.GetFileName(f).StartsWith("slot0")));
        }

        /// <summary>The player passes the turn and the enemy plays until the result panel shows.</summary>
        private static CombatResultController EndTurnUntilResult(CombatScene.Battle b)
        {
            // Ending the turn hands play to the enemy AI, whose attack and the counterattack
            // decide the battle.
            b.Click(b.Hud.TurnControl.m_EndTurn);
            CombatResultController result = Result(b);
            // Fails the test if the result panel does not become active within the limit of 3000.
            Assert.True(b.Until(() => result.gameObject.activeSelf, 3000));
            NoExceptions();
            return result;
        }

        private static void ExpectMissionSelection(CombatScene.Battle b)
        {
            Assert.IsType<MissionSelection>(b.Game.GetCurrentState());
            // The game state switches at once, but the scene load is awaited for up to 120. Tests
            // register the map scene as an empty GameObject so that this load can complete.
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SCN_MissionSelection", 120));
        }

        [Fact]
        public void AVictoryShowsBothReportsAndTheAdOfferThenReturnsToTheMapWithTheMissionDoneAndItsPrizesSaved()
        {
            // Lets the return to the map load a stub scene.
            EngineLoop.RegisterScene("SCN_MissionSelection", () => new GameObject("map"));
            CombatScene.Setup setup = OneOnOne();
            // A hero fought in this mission joins the player after the win.
            setup.Enemies.Add(new CombatScene.Enemy(CombatScene.Soldier("Heroe"), 6, 6) { Target = false });
            CombatScene.Battle b = CombatScene.Start(setup);
            SetPrizes(b);
            PhaseInfo phase = b.Player.CurrentPhase;
            int cp = phase.m_CurrentCP;
            // Mission 4 is opened by hand so the test can check that the win closes it, becoming
            // BLOCKED.
            phase.m_MissionsInfo[4].m_MissionState = MissionState.AVAILABLE;

            CombatResultController result = EndTurnUntilResult(b);

            Assert.Equal("Victory", DarkTonic.MasterAudio.MasterAudio.CurrentPlaylist);
            MissionReport win = (MissionReport)SceneBuilder.Get(result, "m_MissionReportWin");
            // The counters are shown as two digits: one enemy defeated and no allies lost.
            Assert.Equal(new[] { "01", "00" }, new[] { win.m_EnemiesDefeted.text, win.m_AlliesDefeated.text });
            // Won: the missions it names open, the other open one closes; the CP prize and the
            // rewards (the hero, one level 2 medic by weight) are the player's, each with a card.
            Assert.Equal(MissionState.DONE, b.Mission.m_MissionState);
            // The level_complete analytics event for a normal mission carries retake = false.
            Assert.Equal(false, UnityEngine.Analytics.AnalyticsEvent.Sent.Last(e => e.Name == "level_complete").Parameters["retake"]);
            Assert.Equal(new[] { MissionState.AVAILABLE, MissionState.AVAILABLE, MissionState.BLOCKED }, new[] { 2, 3, 4 }.Select(i => phase.m_MissionsInfo[i].m_MissionState));
            Assert.Equal(cp + CP_PRIZE, phase.m_CurrentCP);
            // Skip(1) drops the one unit available before the battle. The remaining units are the
            // hero and the medic, in that order.
            UnitInfo[] added = phase.m_UnitsAvailable.Skip(1).ToArray();
            Assert.Equal(new[] { "Heroe/Soldier/1", "Sovereigns/Medic/2" }, added.Select(Describe));
            // Each added unit has a card, in the same order as m_UnitsAvailable.
            Assert.Equal(added, Cards(b).Select(c => c.UnitInfo));
            Assert.Equal("+" + CP_PRIZE, ((TextMeshProUGUI)SceneBuilder.Get(Report(b), "m_CommandPointsEarned")).text);
            string saved = SavedSlot();
            // The fragments match the slot's serialized JSON; the mission state is written as its
            // integer value, hence the cast.
            Assert.Contains("\"m_CurrentCP\":" + (cp + CP_PRIZE), saved);
            Assert.Contains("\"m_MissionState\":" + (int)MissionState.DONE, saved);

            // Next: the unit report. A tapped card is the current one, which a talent taken on the
            // expanded card refreshes.
            result.BtNextScreen();
            // The Animator's "Unit" bool marks the unit report screen.
            Assert.True(((Animator)SceneBuilder.Get(result, "m_Animator")).GetBool("Unit"));
            // Index 1 is the medic's card, because the cards follow the order of the added units.
            UnitReportCard medic = Cards(b)[1];
            GameObject newStamp = (GameObject)SceneBuilder.Get(medic, "m_NewStamp");
            Assert.True(newStamp.activeSelf);
            // Tapping a card makes it the current one and hides its new stamp.
            medic.GetComponent<Button>().onClick.Invoke();
            Assert.False(newStamp.activeSelf);
            GameObject levelUp = (GameObject)SceneBuilder.Get(medic, "m_LevelUpStamp");
            // The level-up stamp is hidden by hand so that the refresh below is seen to turn it
            // back on.
            levelUp.SetActive(false);
            // The "RefreshCurrentUnit" event on the "UI" channel stands for the refresh that
            // follows a talent on the expanded card. It updates only the tapped card.
            MessagingManager.Instance.DispatchEvent("UI", "RefreshCurrentUnit");
            Assert.True(levelUp.activeSelf);

            // Next: the ad offer; next again: back to the map.
            Assert.False(AdOffer(b).activeSelf);
            // From the unit report, Next opens the ad offer; from the offer, Next leaves combat.
            result.BtNextScreen();
            Assert.True(AdOffer(b).activeSelf);
            result.BtNextScreen();
            ExpectMissionSelection(b);
        }

        [Fact]
        public void AnEnemyAutoThePlayersPilotBoardedAndKeptIsStolenAtTheWin()
        {
            CombatScene.Setup setup = OneOnOne();
            // A pilot replaces the soldier in slot 4 so that it can board a vehicle.
            setup.Squad[4] = CombatScene.Pilot();
            // The attacker moves to x = 4, which frees tile 3,2 for the empty auto between it and
            // the pilot.
            setup.Enemies[0].X = 4;
            setup.Enemies.Add(CombatScene.Enemy.EmptyAuto(3, 2));
            // The auto's spec joins the extra data, so the stolen unit can be described as
            // "Sovereigns/AutoTapir/1".
            setup.ExtraData.Add(CombatScene.Auto());
            CombatScene.Battle b = CombatScene.Start(setup);
            SetPrizes(b);
            PhaseInfo phase = b.Player.CurrentPhase;
            // The count before the battle is the index at which the stolen auto is expected to
            // appear.
            int units = phase.m_UnitsAvailable.Count;

            // The pilot boards the auto; on the enemy's turn the auto counters the attacker down.
            b.Tap(b.Squad(4));
            // After selecting the pilot, a few frames pass so the HUD can show its options before
            // the auto is tapped.
            b.Frames(4);
            b.Tap(b.UnitAt(3, 2));
            b.Frames(2);
            // The test fails unless the JoinInAction button can be pressed, which boards the pilot
            // into the auto.
            Assert.True(b.Press(typeof(JoinInAction)));
            // Boarding is followed by a wait of up to 600 for the player's turn to reopen, before
            // the turn is passed.
            Assert.True(b.Until(() => b.PlayerTurnOpen, 600));
            CombatResultController result = EndTurnUntilResult(b);

            // The win report counts one stolen auto, and the mission records the same count.
            Assert.Equal("01", ((MissionReport)SceneBuilder.Get(result, "m_MissionReportWin")).m_AutosStolen.text);
            Assert.Equal(1, b.Mission.m_AutosStolen);
            Assert.Equal("Sovereigns/AutoTapir/1", Describe(phase.m_UnitsAvailable[units]));
        }

        [Fact]
        public void AFinishedAdGivesThePrizeShowsItAndSavesTheCountAFailedOneShowsTheErrorAndFreesTheButton()
        {
            CombatScene.Battle b = CombatScene.Start(OneOnOne());
            SetPrizes(b);
            // The ad prize grants 40 CP plus two level 1 Sovereigns medics.
            AdManager.Prize prize = new AdManager.Prize
            {
                m_ExtraCP = AD_CP,
                m_UnitSort = new[] { new AdManager.Prize.Unit { m_Amount = 2, m_Role = Role("Medic"), m_Team = Layer("Sovereigns"), m_Level = 1 } }
            };
            // This prize replaces the ad manager's whole prize list, so it is the only possible
            // prize.
            SceneBuilder.Set(b.Game.AdManager, "m_Prizes", new[] { prize });
            I2.Loc.LocalizationManager.AddLanguage("English");
            // The error term gets the same text in every language, so the toast reads "No ad now"
            // whatever language is active.
            I2.Loc.LocalizationManager.AddTerm("GeneralUI/txt_errorAd", Enumerable.Repeat("No ad now", I2.Loc.LocalizationManager.GetAllLanguages().Count).ToArray());
            CombatResultController result = EndTurnUntilResult(b);
            // The first Next press goes to the unit report and the second to the ad offer.
            result.BtNextScreen();
            result.BtNextScreen();
            Assert.True(AdOffer(b).activeSelf);
            PhaseInfo phase = b.Player.CurrentPhase;
            // CP, units and cards are counted after the victory prizes, so the later checks
            // measure only the ad's effect.
            int cp = phase.m_CurrentCP;
            int units = phase.m_UnitsAvailable.Count;
            int cards = Cards(b).Length;
            // The offer's button, as the scene wires it.
            Button watch = SceneBuilder.Create<Button>("WatchAd", AdOffer(b).transform);
            watch.onClick.AddListener(() => result.WatchAd(watch));

            // A failed ad shows the localized error toast and leaves the button usable and the
            // offer open. It grants nothing.
            Advertisement.NextResult = ShowResult.Failed;
            watch.onClick.Invoke();
            b.Frames(2);
            Assert.Equal("No ad now", TortaRia.UI.ToastMessage.LastMessage);
            Assert.True(watch.interactable);
            Assert.True(AdOffer(b).activeSelf);
            // After the failed ad, CP, unit count and card count are all unchanged.
            Assert.Equal(new[] { cp, units, cards }, new[] { phase.m_CurrentCP, phase.m_UnitsAvailable.Count, Cards(b).Length });

            // The next attempt finishes, and one second passes so the prize can be granted.
            Advertisement.NextResult = ShowResult.Finished;
            watch.onClick.Invoke();
            b.Seconds(1);

            NoExceptions();
            // Both attempts, the failed one and the finished one, requested the "rewardedVideo"
            // placement.
            Assert.Equal(new[] { "rewardedVideo", "rewardedVideo" }, Advertisement.ShownPlacements);
            // After a finished ad the button stays disabled and the offer closes.
            Assert.False(watch.interactable);
            Assert.False(AdOffer(b).activeSelf);
            Assert.Equal(cp + AD_CP, phase.m_CurrentCP);
            // The two medics from the prize come after the units counted before the ad, and each
            // also gets a new card.
            Assert.Equal(new[] { "Sovereigns/Medic/1", "Sovereigns/Medic/1" }, phase.m_UnitsAvailable.Skip(units).Select(Describe));
            Assert.Equal(phase.m_UnitsAvailable.Skip(units), Cards(b).Skip(cards).Select(c => c.UnitInfo));
            // The report's total shows the mission prize plus the ad CP, 25 + 40 = "+65".
            Assert.Equal("+" + (CP_PRIZE + AD_CP), ((TextMeshProUGUI)SceneBuilder.Get(Report(b), "m_CommandPointsEarned")).text);
            // The ad-seen counter is bound to the save slot under "AdSeen" and written to the slot
            // file.
            Assert.Equal(1, b.Game.SaveManager.BindSlotData<AdManager.AdSeen>("AdSeen").m_SeenTimes);
            Assert.Contains("\"m_SeenTimes\":1", SavedSlot());
            Assert.Contains("\"m_CurrentCP\":" + (cp + AD_CP), SavedSlot());
        }

        [Fact]
        public void LosingTheLastUnitShowsTheDefeatAndLeavesTheMissionAvailable()
        {
            EngineLoop.RegisterScene("SCN_MissionSelection", () => new GameObject("map"));
            var setup = new CombatScene.Setup();
            // Here the player's soldier is the weakened unit, so the full-strength attacker wins
            // on the enemy turn.
            setup.Squad[4] = Weak(CombatScene.Soldier());
            setup.Enemies.Add(new CombatScene.Enemy(CombatScene.Soldier("Republic").With(u => u.Decisions = AITests.Attacker()), 3, 2));
            setup.Configure = BuildResultScreens;
            CombatScene.Battle b = CombatScene.Start(setup);
            int cp = b.Player.CurrentPhase.m_CurrentCP;

            CombatResultController result = EndTurnUntilResult(b);

            Assert.Equal("Defeat", DarkTonic.MasterAudio.MasterAudio.CurrentPlaylist);
            MissionReport lose = (MissionReport)SceneBuilder.Get(result, "m_MissionReportLose");
            // The counters are the mirror of the win: no enemies defeated and one ally lost.
            Assert.Equal(new[] { "00", "01" }, new[] { lose.m_EnemiesDefeted.text, lose.m_AlliesDefeated.text });
            Assert.False(b.Mission.m_MissionAccomplished);
            Assert.Equal(MissionState.AVAILABLE, b.Mission.m_MissionState);
            // A defeat still counts as a play and is saved, but no CP is given and the mission
            // stays AVAILABLE.
            Assert.Equal(1, b.Mission.m_PlayedCount);
            Assert.Equal(cp, b.Player.CurrentPhase.m_CurrentCP);
            Assert.Contains("\"m_PlayedCount\":1", SavedSlot());

            // Next on the defeat report leaves for the map, with no unit report.
            result.BtNextScreen();
            ExpectMissionSelection(b);
            // No cards were created, because the defeat path skips the unit report.
            Assert.Empty(Cards(b));
        }

        [Fact]
        public void AWinShownAfterADefeatOnTheSameScreenStillShowsTheUnitReport()
        {
            CombatScene.Battle b = CombatScene.Start(OneOnOne());
            CombatResultController result = Result(b);
            // ShowDefeat is called by reflection and then ShowVictory runs on the same HUD. The
            // test checks that Next afterwards opens the unit report and stays in the Combat
            // state.
            CombatScene.Call(b.Hud, "ShowDefeat", b.Mission);
            b.Mission.m_MissionAccomplished = true;
            b.Hud.ShowVictory(b.Mission, b.Player);

            result.BtNextScreen();
            Assert.True(((Animator)SceneBuilder.Get(result, "m_Animator")).GetBool("Unit"));
            Assert.IsType<Combat>(b.Game.GetCurrentState());
            NoExceptions();
        }

        [Fact]
        public void RetreatingRollsBackTheXpOfTheBattleAndReturnsToTheMap()
        {
            EngineLoop.RegisterScene("SCN_MissionSelection", () => new GameObject("map"));
            var setup = new CombatScene.Setup();
            setup.Squad[4] = CombatScene.Soldier();
            setup.Enemies.Add(new CombatScene.Enemy(CombatScene.Soldier("Republic").With(u => u.Decisions = AITests.Attacker()), 3, 2));
            setup.Configure = BuildResultScreens;
            CombatScene.Battle b = CombatScene.Start(setup);
            // The deployed unit in slot 4 is kept so that its XP can be checked after the retreat.
            UnitInfo soldier = b.Player.GetCurrentDeploy()[4];

            // The soldier counterattacks on the enemy's turn and earns XP.
            AITests.EnemyTurn(b);
            Assert.True(soldier.m_CurrentXp > 0);

            // Retreating resets the XP earned in the battle to 0 and the level to 1. It leaves the
            // mission AVAILABLE and returns to the map.
            b.Hud.BtMissionSkipped();

            NoExceptions();
            Assert.Equal(0, soldier.m_CurrentXp);
            Assert.Equal(1, soldier.m_CurrentLevel);
            Assert.Equal(MissionState.AVAILABLE, b.Mission.m_MissionState);
            ExpectMissionSelection(b);
        }

        [Fact]
        public void SupremacyIsWonWhenTheEnemyHasNoMovingUnitLeftThoughATowerStands()
        {
            CombatScene.Setup setup = OneOnOne();
            // A Supremacy goal replaces the default goal.
            setup.Goal = ScriptableObject.CreateInstance<SupremacyDescriptor>();
            // The tower is the one enemy still alive after the win. The test expects victory
            // because no enemy unit that can move remains.
            setup.Enemies.Add(CombatScene.Enemy.Tower(6, 6));
            CombatScene.Battle b = CombatScene.Start(setup);
            SetPrizes(b);

            EndTurnUntilResult(b);

            Assert.True(b.Mission.m_MissionAccomplished);
            Assert.Equal(MissionState.DONE, b.Mission.m_MissionState);
            Assert.Equal(1, b.Combat.EnemyTeam.UnitsAlive);
        }

        /// <summary>
        /// unitsPerRetake comes from the mission's own reward table; 0 stands for a mission with
        /// none, which gets the progression reward and so no unit here.
        /// </summary>
        [Theory]
        [InlineData(3)]
        [InlineData(4)]
        [InlineData(0)]
        public void ARetakeWinGivesItsUnitsFromTheLatestWonMissionsRetakeTableEachRoleOnce(int unitsPerRetake)
        {
            // Retake = true turns the battle into a retake, so the level_complete event carries
            // retake = true and the CP prize is m_CPRetakePrize.
            var setup = new CombatScene.Setup { Retake = true };
            setup.Squad[4] = CombatScene.Soldier();
            // The retake rules turn the two spawns into a Republic soldier and sniper; neither is
            // a target, so the goal is met when the player passes the turn.
            setup.Enemies.Add(new CombatScene.Enemy(CombatScene.Soldier("Republic"), 6, 6) { Target = false });
            setup.Enemies.Add(new CombatScene.Enemy(CombatScene.Soldier("Republic"), 6, 4) { Target = false });
            // The sniper spec is needed because the retake rules turn the second spawn into a
            // Republic sniper.
            setup.ExtraData.Add(new CombatScene.UnitSpec { Role = "Sniper", Team = "Republic" });
            setup.ExtraData.Add(CombatScene.Medic());
            setup.ExtraData.Add(CombatScene.Engineer());
            setup.Configure = () =>
            {
                BuildResultScreens();
                foreach (Revolution.Game.Map.EnemySpawnData spawn in Object.FindObjectOfType<Revolution.Game.Map.MapSpawnController>().m_Asset.m_RetakeEnemies)
                {
                    // Random team selection is turned off for every retake spawn, so each spawn
                    // keeps a fixed team and the goal depends only on passing the turn.
                    spawn.m_SelectRandomTeamToRetake = false;
                }
            };
            CombatScene.Battle b = CombatScene.Start(setup);
            PhaseInfo phase = b.Player.CurrentPhase;
            // With 0 the mission has no reward table at all (null). With 3 or 4 it gets a table
            // with only Soldier, with that many units per retake.
            b.Mission.m_Data.m_RewardData = unitsPerRetake == 0 ? null : RewardTable(new[] { 1f }, new[] { "Soldier" }, unitsPerRetake);
            // Mission 0 was won before; its retake table offers three roles.
            MissionData won = ScriptableObject.CreateInstance<MissionData>();
            won.m_ActData = b.Mission.m_Data.m_ActData;
            won.m_RetakeRewardData = RewardTable(new[] { 0.2f, 0.3f, 0.5f }, new[] { "Soldier", "Medic", "Engineer" });
            phase.m_MissionsInfo[0].m_Data = won;
            // Mission 0 is marked DONE, making it the latest won mission whose retake table is
            // expected to supply the units.
            phase.m_MissionsInfo[0].m_MissionState = MissionState.DONE;
            int units = phase.m_UnitsAvailable.Count;
            int cp = phase.m_CurrentCP;

            EndTurnUntilResult(b);

            Assert.Equal(MissionState.DONE, b.Mission.m_MissionState);
            Assert.Equal(true, UnityEngine.Analytics.AnalyticsEvent.Sent.Last(e => e.Name == "level_complete").Parameters["retake"]);
            Assert.Equal(cp + b.Mission.m_Data.m_CPRetakePrize, phase.m_CurrentCP);
            // For 3 and 4 the result is the same three roles, each once, sorted by name. So a
            // count above the number of roles still gives one unit per role. For 0 no unit is
            // added.
            Assert.Equal(unitsPerRetake == 0 ? new string[0] : new[] { "Engineer", "Medic", "Soldier" }, phase.m_UnitsAvailable.Skip(units).Select(u => GameManager.Instance.RoleLayerManager.LayerToName(u.m_Role)).OrderBy(r => r));
        }
    }
}
