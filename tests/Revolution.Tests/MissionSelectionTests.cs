/*
 * Builds the campaign map scene in code from generated missions and unit data, then drives the
 * game from boot through the menu into that map. OpenMap runs the sequence each test depends on:
 * it adds localization terms, boots the game, and fills the unit and talent libraries (which need
 * the booted game's layer managers). It then registers the map, deploy and mission scenes, presses
 * the first save slot, and waits for the loading screen to hide. It leaves the game and the
 * missions in m_Game and m_Missions. Each test then taps pins, chapter buttons or setup buttons
 * and checks the slot data, pin visuals, scroll position, game state and the scene that is
 * reached.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using Revolution.Game;
using Revolution.Game.Back;
using Revolution.Game.Data;
using Revolution.Game.Data.Mission;
using Revolution.Game.Dialog;
using Revolution.Game.GameMenu;
using Revolution.Game.GameTalents;
using Revolution.Game.Info;
using Revolution.Game.Map;
using Revolution.Game.Messaging.Event;
using Revolution.Game.MissionSelection;
using Revolution.Game.Retake;
using Revolution.Game.Shop;
using Revolution.Game.Unit;
using Revolution.Host;
using Revolution.UI.GameMenu;
using TMPro;
using TortaRia.Core.Messaging;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Revolution.Tests
{
    /// <summary>
    /// The campaign map scene (SCN_MissionSelection) as its scene file holds it, and the game content
    /// it shows: missions, and the units a new slot's default squad is made of.
    /// </summary>
    public static class MissionSelectionScene
    {
        /// <summary>
        /// Pins per chapter. It sizes each chapter's holder array, makes the mission count 2 * 15 =
        /// 30, and wraps mission ids through i % 15.
        /// </summary>
        public const int PINS = 15;
        /// <summary>
        /// Content width of the map scroll. The tests compare the scroll's normalized x with pin x
        /// / 1500, so pin 0 at x = 100 gives about 0.0667.
        /// </summary>
        public const float MAP_WIDTH = 1500f;
        /// <summary>
        /// Pin i sits at x = 100 * (i + 1), so pin 0 is at 100 and pin 2 is at 300.
        /// </summary>
        public const float PIN_SPACING = 100f;
        /// <summary>
        /// The same term is set on each hint dialog's only line and given text in OpenMap, so the
        /// subtitle the retake test reads comes from here.
        /// </summary>
        public const string RETAKE_HINT_TERM = "MissionSelection/retake_hint";

        /// <summary>
        /// Registers SCN_MissionSelection: the map's controller and UI, the mission setup panel
        /// (hidden) with three enemy previews, two chapters of 15 pins (pin i at x = 100 * (i + 1) on a
        /// 1500 wide map), the chapter buttons wired as in the scene, and the retake controller with
        /// one hint dialog per chapter that offers retakes once mission retakeTarget is won.
        /// </summary>
        public static void Register(MissionData[] missions, int retakeTarget = 1)
        {
            // The lambda captures the missions array, so every build of the scene shares the same
            // MissionData instances that the first test compares with Assert.Same.
            EngineLoop.RegisterScene("SCN_MissionSelection", () =>
            {
                MissionSelectionController controller = SceneBuilder.Create<MissionSelectionController>("MissionSelectionController");
                controller.m_missionDatas = missions;

                MissionSelectionUI ui = SceneBuilder.Create<MissionSelectionUI>("MissionSelectionUI");
                // The width is set on the content so that scroll positions divide cleanly by
                // MAP_WIDTH.
                ui.m_ContentScroll.sizeDelta = new Vector2(MAP_WIDTH, 100f);
                ui.m_sfxTrigger = SceneBuilder.Add<UISFXTrigger>(ui.gameObject);
                ui.m_MissionSetup = SetupPanel(ui.transform);
                controller.m_UiController = ui;

                PhaseSelectionController chapters = SceneBuilder.Create<PhaseSelectionController>("PhaseSelection");
                chapters.m_MissionSelectionController = controller;
                // The chapter buttons get their listeners in code; the tests only invoke onClick,
                // so nothing else would call ToggleChapters or OpenShop.
                chapters.m_ChapterSwap.onClick.AddListener(chapters.ToggleChapters);
                chapters.m_ChapterPurchase.onClick.AddListener(chapters.OpenShop);
                // Chapter ids 1 and 2 sit at indices 0 and 1; Pins(chapter) depends on this by
                // reading m_Phase[chapter - 1].
                chapters.m_Phase = new[] { Chapter(1, chapters.transform), Chapter(2, chapters.transform) };
                // Set by field name, like the other SceneBuilder.Set calls, because the field is
                // not assigned directly here.
                SceneBuilder.Set(controller, "m_PhaseSelectionController", chapters);

                RetakeController retake = SceneBuilder.Create<RetakeController>("Retake");
                SceneBuilder.Set(retake, "m_MissionController", controller);
                // Both chapters watch the same mission id; the retake test wins mission 1, which
                // matches the default of 1.
                SceneBuilder.Set(retake, "m_MissionTargetIdPhase1", retakeTarget);
                SceneBuilder.Set(retake, "m_MissionTargetIdPhase2", retakeTarget);
                // Each chapter gets its own one-line dialog, and both use RETAKE_HINT_TERM.
                retake.m_DialogTriggerPhase1 = new[] { HintDialog("RetakeHint1", retake.transform) };
                retake.m_DialogTriggerPhase2 = new[] { HintDialog("RetakeHint2", retake.transform) };
            });
        }

        /// <summary>
        /// The setup panel carries an Animator whose "display" bool the tests read, a BackButton on
        /// its cancel button, and three enemy preview images.
        /// </summary>
        private static MissionSetupUI SetupPanel(Transform parent)
        {
            MissionSetupUI setup = SceneBuilder.Create<MissionSetupUI>("MissionSetup", parent);
            SceneBuilder.Add<Animator>(setup.gameObject);
            SceneBuilder.Add<BackButton>(setup.m_ButtonCancel.gameObject);
            // Three preview slots; the first test expects two of them filled and the third
            // disabled.
            for (int i = 0; i < 3; i++)
            {
                // Each preview is created with an Image, because the test reads enabled and sprite
                // from the holder's Image.
                GameObject preview = new GameObject("EnemyPreview" + i, typeof(Image));
                preview.transform.SetParent(setup.transform, false);
                SceneBuilder.Add<MissionSetupUnitHolder>(preview);
            }
            // Starting hidden lets the first test show that tapping a locked pin leaves the panel
            // closed.
            setup.gameObject.SetActive(false);
            return setup;
        }

        /// <summary>
        /// Builds one chapter: its id, one path child, one level-names child, and PINS pins. Each
        /// pin gets a button image, a line child and a retake badge.
        /// </summary>
        private static PhaseBehaviour Chapter(int id, Transform parent)
        {
            PhaseBehaviour chapter = SceneBuilder.Create<PhaseBehaviour>("Chapter" + id, parent);
            chapter.m_PhaseId = id;
            chapter.m_UIPaths = new[] { Child("Paths", chapter.transform) };
            chapter.m_LevelNames = new[] { Child("LevelNames", chapter.transform) };
            // The array length must equal PINS, because the tests index pins by mission id.
            chapter.m_Holders = new MissionSelectionHolder[PINS];
            for (int i = 0; i < PINS; i++)
            {
                // Created with a RectTransform so anchoredPosition can place the pin on the map.
                GameObject go = new GameObject("Pin" + i, typeof(RectTransform));
                go.transform.SetParent(chapter.transform, false);
                ((RectTransform)go.transform).anchoredPosition = new Vector2(PIN_SPACING * (i + 1), 0f);
                MissionSelectionHolder pin = SceneBuilder.Add<MissionSelectionHolder>(go);
                // The pin's existing button object gets an Image added here.
                SceneBuilder.Add<Image>(pin.m_Button.gameObject);
                pin.m_LinesToActivate = new[] { Child("Line", go.transform) };

                // The badge is a child of the pin; the retake test finds it with
                // GetComponentInChildren.
                RetakeLevel badge = SceneBuilder.Create<RetakeLevel>("RetakeLevel", go.transform);
                badge.m_LevelImage = SceneBuilder.Add<Image>(badge.gameObject);
                // Sprites for retake levels 1 to 3 sit at indices 0 to 2, so level 2 shows
                // m_LevelSprites[1].
                badge.m_LevelSprites = new[] { 1, 2, 3 }.Select(n => Resources.Load<Sprite>("UI/RetakeLevel" + n)).ToArray();
                chapter.m_Holders[i] = pin;
            }
            return chapter;
        }

        /// <summary>
        /// The descriptor holds a single line keyed RETAKE_HINT_TERM. Its text "[Rebel]\n..."
        /// appears in the subtitle without the bracketed first line.
        /// </summary>
        private static DialogTriggerCustomEvent HintDialog(string name, Transform parent)
        {
            DialogTriggerCustomEvent trigger = SceneBuilder.Create<DialogTriggerCustomEvent>(name, parent);
            trigger.m_DialogDescriptor = ScriptableObject.CreateInstance<DialogDescriptor>();
            trigger.m_DialogDescriptor.m_DialogName = name;
            trigger.m_DialogDescriptor.m_Dialogs = new List<DialogInfo> { new DialogInfo { m_Key = RETAKE_HINT_TERM } };
            return trigger;
        }

        /// <summary>
        /// SetParent(parent, false) keeps the child's local position instead of preserving its
        /// world position.
        /// </summary>
        private static GameObject Child(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// Thirty missions, chapter 1's fifteen then chapter 2's, as the map lists them. Each is held
        /// by the Republic, prizes 15 CP, opens the next mission and is guarded by two Republic
        /// soldiers and a sniper.
        /// </summary>
        public static MissionData[] Missions(GameManager game)
        {
            // A single goal and a single spawn list are created and shared by all thirty missions.
            SupremacyDescriptor goal = ScriptableObject.CreateInstance<SupremacyDescriptor>();
            goal.m_GoalName = "Goals/supremacy";
            goal.m_GoalDescription = "Goals/supremacy_description";
            MapSpawnData spawns = ScriptableObject.CreateInstance<MapSpawnData>();
            // Soldier, Soldier, Sniper: three entries with two distinct roles.
            spawns.m_Enemies = new[] { Enemy("Soldier"), Enemy("Soldier"), Enemy("Sniper") };

            // 2 * 15 = 30 entries; indices 0 to 14 are chapter 1 and 15 to 29 are chapter 2.
            MissionData[] missions = new MissionData[2 * PINS];
            for (int i = 0; i < missions.Length; i++)
            {
                MissionData mission = ScriptableObject.CreateInstance<MissionData>();
                // Ids restart in chapter 2: i = 18 gives id 3, which the first test finds at phase
                // 2 slot 3.
                mission.Init(i % PINS);
                // Integer division gives phase 1 for i 0 to 14 and phase 2 for i 15 to 29.
                mission.m_PhaseId = i / PINS + 1;
                mission.m_OwnerTeam = game.TeamLayerManager.NameToLayer("Republic");
                // Built from the id, so mission k of either chapter uses the same thumbnail path.
                mission.m_MissionThumbPath = "Missions/Thumb" + mission.m_MissionID;
                // Each mission unlocks the next id in its chapter; id 14 unlocks nothing, so the
                // chain never crosses into the other chapter.
                mission.m_MissionsToEnable = mission.m_MissionID + 1 < PINS ? new[] { mission.m_MissionID + 1 } : new int[0];
                mission.m_Goal = goal;
                mission.m_MapSpawnData = spawns;
                missions[i] = mission;
            }
            return missions;
        }

        /// <summary>
        /// Every enemy is a Republic unit with AutoType "None".
        /// </summary>
        private static EnemySpawnData Enemy(string role)
        {
            return new EnemySpawnData { Team = "Republic", Role = role, AutoType = "None" };
        }

        /// <summary>
        /// The boot scene's unit and talent libraries: both default squads, the Republic's soldier and
        /// sniper (with their preview sprites), each costing unitCP, and two talents per level.
        /// </summary>
        public static void Units(GameManager game, int unitCP)
        {
            // Eight team/role rows. The first test expects the four Heroe roles, in this order, as
            // chapter 1's squad.
            string[,] units =
            {
                { "Heroe", "Soldier" }, { "Heroe", "Medic" }, { "Heroe", "Engineer" }, { "Heroe", "Pilot" },
                { "Mountain", "Sniper" }, { "Mountain", "Rebel" }, { "Republic", "Soldier" }, { "Republic", "Sniper" }
            };
            // GetLength(0) counts the rows (8), not the 16 cells.
            UnitData[] data = new UnitData[units.GetLength(0)];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = ScriptableObject.CreateInstance<UnitData>();
                // Names are turned into layers through the booted game's managers, so this must
                // run after Boot.Start.
                data[i].m_Team = game.TeamLayerManager.NameToLayer(units[i, 0]);
                data[i].m_Role = game.RoleLayerManager.NameToLayer(units[i, 1]);
                // Every unit costs unitCP. The first test expects chapter 1 at 150 - 4 * 10 = 110
                // and chapter 2 at 150 - 3 * 10 = 120.
                data[i].m_BaseStatus = new StatusSet { m_Hp = 10, m_Attack = 3, m_Move = 3, m_Reach = 1, m_CP = unitCP };
                data[i].m_BaseModifiers = new[] { new StatusSet() };
                // The path joins team and role, e.g. "Units/PreviewRepublicSoldier", which is the
                // sprite the first test expects in the first preview.
                data[i].m_MissionPreviewSprite = Resources.Load<Sprite>("Units/Preview" + units[i, 0] + units[i, 1]);
            }
            // Replaces the library's unit array before any slot is created from it.
            SceneBuilder.Set(game.UnitLibrary, "m_UnitData", data);

            // Four talents: i = 0 and 1 need level 2, and i = 2 and 3 need level 3 (2 + i / 2 with
            // integer division).
            TalentData[] talents = new TalentData[4];
            for (int i = 0; i < talents.Length; i++)
            {
                talents[i] = ScriptableObject.CreateInstance<TalentData>();
                talents[i].m_TalentName = "Talent" + i;
                talents[i].m_LevelRequired = 2 + i / 2;
            }
            SceneBuilder.Set(game.TalentLibrary, "m_TalentData", talents);
        }
    }

    /// <summary>The deploy and mission scenes: only a controller for their state to find.</summary>
    public class NextSceneController : GameStateController
    {
    }

    /// <summary>
    /// Each test calls OpenMap first; the fields below hold what it created.
    /// </summary>
    public class MissionSelectionTests : EngineTest
    {
        /// <summary>
        /// Cost given to every unit; the CP assertions subtract multiples of it.
        /// </summary>
        private const int UNIT_CP = 10;

        /// <summary>
        /// Set by OpenMap through Boot.Start; null before it runs.
        /// </summary>
        private GameManager m_Game;
        /// <summary>
        /// The array passed to the scene, kept so tests can check identity against slot data.
        /// </summary>
        private MissionData[] m_Missions;

        /// <summary>
        /// Read by field name on each access; the tests wait for this object to hide to know that a
        /// scene change has finished.
        /// </summary>
        private GameObject Loading
        {
            get { return (GameObject)SceneBuilder.Get(m_Game, "m_LoadingScreen"); }
        }

        /// <summary>
        /// Starts the game as the host does, selects the first (new) save slot in the menu and runs
        /// until the map is shown.
        /// </summary>
        private MissionSelectionController OpenMap()
        {
            // Terms are added before boot so the menu's chapter label ("Act {0}") and the retake
            // hint resolve.
            LocalizationManager.AddLanguage("English");
            LocalizationManager.AddTerm("StartMenu/saveslot_act_label", "Act {0}");
            LocalizationManager.AddTerm(MissionSelectionScene.RETAKE_HINT_TERM, "[Rebel]\nThey took the bridge back.");
            m_Game = Boot.Start();
            // Units and missions need the booted game's layer managers, so they come after
            // Boot.Start and before the slot is pressed.
            MissionSelectionScene.Units(m_Game, UNIT_CP);
            m_Missions = MissionSelectionScene.Missions(m_Game);
            MissionSelectionScene.Register(m_Missions);
            // Both follow-up scenes hold only a controller, so the tests can check which scene is
            // reached without building them.
            EngineLoop.RegisterScene("SCN_Deploy", () => SceneBuilder.Create<NextSceneController>("Deploy"));
            EngineLoop.RegisterScene("SCN_Mission_00", () => SceneBuilder.Create<NextSceneController>("Mission"));
            // RunUntil returns false when the condition is not met within its limit, which fails
            // the test instead of hanging.
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SCN_Menu", 60));
            EngineLoop.Step();

            // Presses slot 0's button directly through onClick.
            Object.FindObjectOfType<GameSlotController>().m_SlotsButton[0].GetComponent<Button>().onClick.Invoke();

            // The loading screen must already be up right after the click, before any frame runs.
            Assert.True(Loading.activeSelf);
            // The map counts as open once loading hides; the active scene is then checked by name.
            Assert.True(EngineLoop.RunUntil(() => !Loading.activeSelf, 120));
            Assert.Equal("SCN_MissionSelection", SceneManager.GetActiveScene().name);
            return Object.FindObjectOfType<MissionSelectionController>();
        }

        /// <summary>
        /// A pin with no pulse object counts as not pulsing, so the check stays false instead of
        /// throwing.
        /// </summary>
        private static bool Pulses(MissionSelectionHolder pin)
        {
            GameObject pulse = (GameObject)SceneBuilder.Get(pin, "m_PulseFX");
            return pulse != null && pulse.activeSelf;
        }

        /// <summary>
        /// Chapter numbers are 1-based; Pins(2) reads m_Phase[1].
        /// </summary>
        private static MissionSelectionHolder[] Pins(int chapter)
        {
            return Object.FindObjectOfType<PhaseSelectionController>().m_Phase[chapter - 1].m_Holders;
        }

        [Fact]
        public void ASelectedSlotOpensTheMapWhoseAvailablePinLeadsToTheFirstMission()
        {
            MissionSelectionController map = OpenMap();

            // A fresh slot puts the game in the MissionSelection state.
            Assert.IsType<MissionSelection>(m_Game.GetCurrentState());
            PlayerInfo player = map.m_PlayerInfo;
            // The controller's PlayerInfo must be the same object the save manager binds for the
            // slot.
            Assert.Same(player, m_Game.SaveManager.BindSlotData<PlayerInfo>("PlayerInfo"));
            Assert.False(player.m_NeedToInitialize);
            Assert.Equal(new[] { 1, 2 }, player.m_Phases.Select(p => p.m_PhaseId));
            Assert.All(player.m_Phases, p => Assert.Equal(MissionSelectionScene.PINS, p.m_MissionsInfo.Length));
            Assert.Equal(150 - 4 * UNIT_CP, player.m_Phases[0].m_CurrentCP);
            Assert.Equal(150 - 3 * UNIT_CP, player.m_Phases[1].m_CurrentCP);
            Assert.Equal(new[] { "soldier", "medic", "engineer", "pilot" }, player.m_Phases[0].m_UnitsAvailable.Select(u => u.m_RoleName));
            // Of the nine deploy cells, only the odd ones (1, 3, 5, 7) hold the four squad units.
            Assert.Equal(new[] { 1, 3, 5, 7 }, Enumerable.Range(0, 9).Where(i => player.m_Phases[0].m_CurrentDeploy[i] != null));
            Assert.Same(m_Missions[MissionSelectionScene.PINS + 3], player.m_Phases[1].m_MissionsInfo[3].m_Data);

            MissionSelectionHolder[] pins = Pins(1);
            Assert.True(Pulses(pins[0]));
            // Pins 1 to 14 neither pulse nor show done, so only the first mission is open.
            Assert.All(pins.Skip(1), pin => Assert.False(Pulses(pin) || pin.m_DoneImage.enabled));
            // Chapter 2's pins stay inactive while chapter 1 is shown.
            Assert.All(Pins(2), pin => Assert.False(pin.gameObject.activeSelf));

            MissionSetupUI setup = map.m_UiController.m_MissionSetup;
            // Pin 1 is still locked, so tapping it must not open the setup panel.
            pins[1].m_Button.onClick.Invoke();
            Assert.False(setup.gameObject.activeSelf);

            pins[0].m_Button.onClick.Invoke();
            Assert.True(setup.gameObject.activeSelf);
            Assert.True(setup.m_Animator.GetBool("display"));
            // The title term is built from the chapter and a two-digit id: chapter 1, mission 0
            // gives "LevelNames-Chapter1/level00".
            Assert.Equal("LevelNames-Chapter1/level00", setup.m_MissionTitle.Term);
            Assert.Equal("15", setup.m_MissionCPPrize.text);
            Assert.Equal("Goals/supremacy", setup.m_MainGoalName.Term);
            Image[] previews = setup.GetComponentsInChildren<MissionSetupUnitHolder>(true).Select(h => h.GetComponent<Image>()).ToArray();
            // The spawns list three enemies, but only two previews are enabled: Republic soldier,
            // then sniper; the third is disabled.
            Assert.Equal(new[] { Resources.Load<Sprite>("Units/PreviewRepublicSoldier"), Resources.Load<Sprite>("Units/PreviewRepublicSniper"), null },
                previews.Select(p => p.enabled ? p.sprite : null));

            // Cancel only clears the animator's "display" flag; the check is on that flag, not on
            // the panel's active state.
            setup.m_ButtonCancel.onClick.Invoke();
            Assert.False(setup.m_Animator.GetBool("display"));

            pins[0].m_Button.onClick.Invoke();
            // Confirming a first play goes to Combat, whereas the retake test reaches Deploy.
            setup.m_ButtonConfirm.onClick.Invoke();

            Assert.IsType<Combat>(m_Game.GetCurrentState());
            // The chosen MissionInfo is queued on the "Data" channel; dequeuing here both reads
            // and removes it.
            Assert.Same(player.m_Phases[0].m_MissionsInfo[0], ((MissionInfoEvent)MessagingManager.Instance.DequeueMessage("Data")).m_Data);
            // Mission 0's scene is SCN_Mission_00, registered in OpenMap.
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SCN_Mission_00", 120));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ChapterTwoIsSwappedInOnceBoughtAndExitClosesTheSlot()
        {
            MissionSelectionController map = OpenMap();
            PhaseSelectionController chapters = Object.FindObjectOfType<PhaseSelectionController>();
            // Before purchase, only the purchase button shows.
            Assert.False(chapters.m_ChapterSwap.gameObject.activeSelf);
            Assert.True(chapters.m_ChapterPurchase.gameObject.activeSelf);
            // The label names the chapter the swap leads to.
            Assert.Equal("Act 2", chapters.m_ChapterName.text);

            chapters.m_ChapterPurchase.onClick.Invoke();
            UIPurchase shop = m_Game.GetComponentInChildren<UIPurchase>(true);
            Assert.True(shop.gameObject.activeSelf);
            // Makes the following purchase succeed.
            Purchaser.AnswerPaidForTests();
            ((Button)SceneBuilder.Get(shop, "m_BuyButton")).onClick.Invoke();
            ((Button)SceneBuilder.Get(shop, "m_CloseButton")).onClick.Invoke();
            // After a paid purchase and closing the shop, the swap button replaces the purchase
            // button.
            Assert.True(chapters.m_ChapterSwap.gameObject.activeSelf);
            Assert.False(chapters.m_ChapterPurchase.gameObject.activeSelf);

            chapters.m_ChapterSwap.onClick.Invoke();
            // Sixty frames let the chapter swap finish before the checks.
            EngineLoop.Run(60);

            Assert.All(Pins(1), pin => Assert.False(pin.gameObject.activeSelf));
            Assert.All(Pins(2), pin => Assert.True(pin.gameObject.activeSelf));
            // Chapter 2's first pin pulses because that chapter's first mission is open.
            Assert.True(Pulses(Pins(2)[0]));
            Assert.False(chapters.m_Phase[0].m_LevelNames[0].activeSelf);
            Assert.True(chapters.m_Phase[1].m_LevelNames[0].activeSelf);
            // After the swap the label names chapter 1, the chapter the next swap leads back to.
            Assert.Equal("Act 1", chapters.m_ChapterName.text);
            Assert.False(chapters.m_FadeScreen.enabled);
            // The slot now records chapter 2 as current.
            Assert.Equal(2, m_Game.SaveManager.BindSlotData<PlayerInfo>("PlayerInfo").CurrentPhaseId);
            Pins(2)[0].m_Button.onClick.Invoke();
            Assert.Equal("LevelNames-Chapter2/level00", map.m_UiController.m_MissionSetup.m_MissionTitle.Term);
            // Shown again, chapter 1's pin answers one tap once.
            chapters.m_ChapterSwap.onClick.Invoke();
            EngineLoop.Run(60);
            // Events are counted before the tap so that only the events sent by this tap are
            // compared.
            int visits = UnityEngine.Analytics.AnalyticsEvent.Sent.Count;
            Pins(1)[0].m_Button.onClick.Invoke();
            // Exactly one analytics event, with screen_name "level_selection_detail", follows the
            // tap.
            Assert.Equal(new object[] { "level_selection_detail" }, UnityEngine.Analytics.AnalyticsEvent.Sent.Skip(visits).Select(e => e.Parameters["screen_name"]));

            map.m_UiController.m_ButtonExit.onClick.Invoke();

            // Exit unloads the slot's data and returns the game to the Menu state.
            Assert.False(m_Game.SaveManager.SlotDataLoaded);
            Assert.IsType<Menu>(m_Game.GetCurrentState());
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SCN_Menu" && !Loading.activeSelf, 120));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AfterTheTargetMissionIsWonAnEarlierOneIsOfferedAsARetake()
        {
            MissionSelectionController map = OpenMap();
            // What winning mission 1 leaves in the slot (CombatController): missions 0 and 1 done,
            // mission 2 open, the prizes added and mission 1 the latest played.
            PlayerInfo player = map.m_PlayerInfo;
            // Mission states are written directly into chapter 1's MissionInfo array that the map
            // reads.
            MissionInfo[] missions = player.CurrentPhase.m_MissionsInfo;
            for (int i = 0; i < 2; i++)
            {
                missions[i].m_MissionState = MissionState.DONE;
                missions[i].m_MissionAccomplished = true;
            }
            missions[2].m_MissionState = MissionState.AVAILABLE;
            player.CurrentPhase.m_CurrentCP = 180;
            player.SetLatestMissionPlayed(1);

            // Re-entering the map state rebuilds the map from the edited slot.
            m_Game.ChangeState(new MissionSelection(true));
            Assert.True(EngineLoop.RunUntil(() => !Loading.activeSelf, 120));

            // CP 180 falls in the retake rules' third range: level 2.
            Assert.Equal(MissionState.RETAKE, missions[0].m_MissionState);
            // Level 2 is checked alongside the RETAKE state of mission 0, the retake target's
            // predecessor.
            Assert.Equal(2, missions[0].m_RetakeLevel);
            MissionSelectionHolder[] pins = Pins(1);
            RetakeLevel badge = pins[0].GetComponentInChildren<RetakeLevel>();
            Assert.True(badge.gameObject.activeSelf);
            // Level 2 maps to sprite index 1.
            Assert.Same(badge.m_LevelSprites[1], badge.m_LevelImage.sprite);
            Assert.True(Pulses(pins[0]));
            // Mission 1 shows done and does not pulse; mission 2, opened by the win, pulses;
            // mission 3 stays locked.
            Assert.True(pins[1].m_DoneImage.enabled);
            Assert.False(Pulses(pins[1]));
            Assert.True(Pulses(pins[2]));
            Assert.False(Pulses(pins[3]) || pins[3].m_DoneImage.enabled);

            SubtitleController subtitles = m_Game.GetComponentInChildren<SubtitleController>();
            GameObject subtitlePanel = (GameObject)SceneBuilder.Get(subtitles, "m_SubtitlePanel");
            // The hint dialog plays through the shared subtitle controller.
            Assert.True(EngineLoop.RunUntil(() => subtitlePanel.activeSelf, 10));
            // The subtitle shows only the line after the bracketed speaker tag.
            Assert.Equal("They took the bridge back.", ((TextMeshProUGUI)SceneBuilder.Get(subtitles, "m_SubtitleText")).text);
            ScrollRect scroll = (ScrollRect)SceneBuilder.Get(Object.FindObjectOfType<MissionSelectionUI>(), "m_ScrollRect");
            EngineLoop.Run(30);
            // While the hint shows, the map is scrolled to pin 0 (100 / 1500 ≈ 0.0667), checked to
            // 4 decimals.
            Assert.Equal(MissionSelectionScene.PIN_SPACING / MissionSelectionScene.MAP_WIDTH, scroll.normalizedPosition.x, 4);

            Assert.True(EngineLoop.RunUntil(() => !subtitlePanel.activeSelf, 600));
            EngineLoop.Run(30);
            // After the hint, the map is scrolled to pin 2 at 300 / 1500 = 0.2, the newly opened
            // mission.
            Assert.Equal(3 * MissionSelectionScene.PIN_SPACING / MissionSelectionScene.MAP_WIDTH, scroll.normalizedPosition.x, 4);

            pins[0].m_Button.onClick.Invoke();
            Object.FindObjectOfType<MissionSetupUI>().m_ButtonConfirm.onClick.Invoke();

            // Confirming a retake enters Deploy, not Combat, and queues the retaken mission's own
            // MissionInfo.
            Assert.IsType<Deploy>(m_Game.GetCurrentState());
            Assert.Same(missions[0], ((MissionInfoEvent)MessagingManager.Instance.DequeueMessage("Data")).m_Data);
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SCN_Deploy", 120));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
