/*
 * Builds the deploy screen in code and plays it the way a player would: booting into the menu,
 * opening save slot 0 on phase 2, queueing the mission on the "Data" channel and switching the
 * game into the Deploy state. DeployScene registers a factory that assembles the scene's
 * controller, UI, grid slots, role tabs and buttons, so that scene loads produce what the scene
 * file would hold. DeployTests arranges the data with EnterDeploy, whose optional callback edits
 * the saved phase before Deploy reads it, then acts only through taps, tab switches and drags. It
 * reads results back from PlayerInfo, the UI's fields and the save file. Every step that changes
 * the screen runs extra frames so that coroutines and animations finish before anything is
 * asserted.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using I2.Loc;
using Newtonsoft.Json.Linq;
using Revolution.Game;
using Revolution.Game.Data;
using Revolution.Game.GameMenu;
using Revolution.Game.GameTalents;
using Revolution.Game.Info;
using Revolution.Game.Messaging.Event;
using Revolution.Game.Unit;
using Revolution.Host;
using Revolution.UI.GameDeploy;
using TMPro;
using TortaRia.Core;
using TortaRia.Core.Messaging;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Revolution.Tests
{
    /// <summary>
    /// SCN_Deploy as the scene file holds it: the controller, the UI with its card prefab, nine grid
    /// slots that take drags, the drag button, one toggle per role tab, the warnings and the
    /// buttons whose clicks the inspector wires (confirm, confirm anyway, return).
    /// </summary>
    public static class DeployScene
    {
        /// <summary>
        /// Grid slots are indexed 0 to 8, matching the indices of the deploy array the tests read.
        /// </summary>
        public const int GRID_SLOTS = 9;
        public const int SKILL_HOLDERS = 2;
        /// <summary>
        /// The order sets which tab starts on: only the first ("Soldier") is created with its
        /// toggle on.
        /// </summary>
        public static readonly string[] Tabs = { "Soldier", "Sniper", "Medic", "Engineer", "Pilot", "Rebel", "Auto" };

        public static void Register()
        {
            // The factory runs on every load of SCN_Deploy, so each entry into Deploy gets fresh
            // objects.
            EngineLoop.RegisterScene("SCN_Deploy", () =>
            {
                DeployController controller = SceneBuilder.Create<DeployController>("DeployController");
                DeployUI ui = SceneBuilder.Create<DeployUI>("DeployUI");
                SceneBuilder.Set(ui, "m_UnitCardPrefab", CardPrefab());
                SceneBuilder.Set(ui, "m_RankStars", new[] { Resources.Load<Sprite>("UI/Rank1"), Resources.Load<Sprite>("UI/Rank2"), Resources.Load<Sprite>("UI/Rank3") });

                DeployGridButton[] grid = new DeployGridButton[GRID_SLOTS];
                for (int i = 0; i < GRID_SLOTS; i++)
                {
                    grid[i] = GridButton("Grid" + i, ui.transform);
                    // Every slot gets its own drag handler wired to the same controller and UI, so
                    // a drop on any slot reaches them.
                    DragOnGridDeploy drag = SceneBuilder.Add<DragOnGridDeploy>(grid[i].gameObject);
                    SceneBuilder.Set(drag, "m_DeployController", controller);
                    SceneBuilder.Set(drag, "m_DeployUI", ui);
                }
                SceneBuilder.Set(ui, "m_GridButtons", grid);
                // Built like a grid slot but kept out of m_GridButtons, so it holds no place in
                // the deploy.
                ui.m_DragButton = GridButton("DragButton", ui.transform);

                UnitTypeToggle[] toggles = new UnitTypeToggle[Tabs.Length];
                for (int i = 0; i < Tabs.Length; i++)
                {
                    toggles[i] = SceneBuilder.Create<UnitTypeToggle>("Tab" + Tabs[i], ui.transform);
                    toggles[i].m_Role = Tabs[i];
                    toggles[i].m_DeployController = controller;
                    SceneBuilder.Add<Image>(toggles[i].gameObject);
                    SceneBuilder.Add<Toggle>(toggles[i].gameObject).isOn = i == 0;
                }
                SceneBuilder.Set(ui, "m_Toggles", toggles);
                // The first toggle is handed over separately so the UI can get back to the
                // starting tab.
                SceneBuilder.Set(ui, "m_FirstToggle", toggles[0].GetComponent<Toggle>());

                // Confirm runs the checks that raise warnings; the confirm-anyway button calls
                // BtConfirmDeploy, which goes ahead.
                SceneBuilder.Create<Button>("ConfirmButton", ui.transform).onClick.AddListener(ui.BtTestConfirmDeploy);
                SceneBuilder.Create<Button>("ReturnButton", ui.transform).onClick.AddListener(ui.Exit);
                // The confirm warning object must already exist on the DeployUI, since the
                // confirm-anyway button is parented under it.
                GameObject confirmWarning = (GameObject)SceneBuilder.Get(ui, "m_ConfirmWarning");
                SceneBuilder.Create<Button>("ConfirmAnywayButton", confirmWarning.transform).onClick.AddListener(ui.BtConfirmDeploy);
            });
        }

        /// <summary>
        /// Adds an Animator to the slot's unit image so that a unit's animator controller can be
        /// placed on it and checked after drags.
        /// </summary>
        private static DeployGridButton GridButton(string name, Transform parent)
        {
            DeployGridButton button = SceneBuilder.Create<DeployGridButton>(name, parent);
            SceneBuilder.Add<Button>(button.gameObject);
            ((Image)SceneBuilder.Get(button, "m_UnitImage")).gameObject.AddComponent<Animator>();
            return button;
        }

        /// <summary>
        /// The card: its name text localizable, compare arrows with images, the button context, the
        /// skill holders on the back side (each a button) and the sound trigger.
        /// </summary>
        private static UnitCard CardPrefab()
        {
            UnitCard card = SceneBuilder.Prefab<UnitCard>("UnitCard");
            SceneBuilder.Add<Localize>(((TextMeshProUGUI)SceneBuilder.Get(card, "m_UnitName")).gameObject);
            // One arrow per shown stat; each needs an Image before the card can set it.
            foreach (string stat in new[] { "HP", "Attack", "Defense", "Reach", "Luck", "Move" })
            {
                SceneBuilder.Add<Image>((GameObject)SceneBuilder.Get(card, "m_Compare" + stat + "Arrow"));
            }
            SceneBuilder.Set(card, "m_ButtonContext", SceneBuilder.Create<ButtonContext>("ButtonContext", card.transform));
            Transform backSide = ((GameObject)SceneBuilder.Get(card, "m_BackSide")).transform;
            UnitSkillHolder[] holders = new UnitSkillHolder[SKILL_HOLDERS];
            for (int i = 0; i < holders.Length; i++)
            {
                holders[i] = SceneBuilder.Create<UnitSkillHolder>("Skill" + i, backSide);
                SceneBuilder.Add<Button>(holders[i].gameObject);
            }
            SceneBuilder.Set(card, "m_SkillHolders", holders);
            card.m_sfxtrigger = SceneBuilder.Add<UISFXTrigger>(card.gameObject);
            return card;
        }
    }

    public class DeployTests : EngineTest
    {
        /// <summary>Stands for the scene's controller of the screens the deploy leaves to.</summary>
        private class NextSceneController : GameStateController
        {
        }

        /// <summary>
        /// Names of the two level-2 talents that LevelUpPending makes available and the level-up
        /// tests choose between.
        /// </summary>
        private const string LEVEL2_A = "Sharpshooter";
        private const string LEVEL2_B = "Tough";
        /// <summary>
        /// Unit costs used to work out expected CP: with 150 at the start, the phase-2 deploy of
        /// one Sniper and two Rebels leaves 150 - 20 - 2 × 10 = 110.
        /// </summary>
        private const int SNIPER_CP = 20;
        private const int REBEL_CP = 10;
        private const int AUTO_CP = 12;

        /// <summary>
        /// Set by EnterDeploy; each test calls it first, so these are fresh in every test.
        /// </summary>
        private GameManager m_GameManager;
        private PlayerInfo m_PlayerInfo;
        private MissionInfo m_Mission;
        private DeployUI m_UI;

        #region Arrange: the boot with its libraries, a slot on phase 2 and the mission on "Data"

        /// <summary>
        /// Boots, fills the libraries, opens slot 0 as mission selection does (phase 2: a Sniper in
        /// slot 4 and Rebels in slots 2 and 8), lets the test change the saved slot, queues mission 2
        /// on "Data" and enters Deploy.
        /// </summary>
        private void EnterDeploy(System.Action<PhaseInfo> savedSlot = null)
        {
            DeployScene.Register();
            EngineLoop.RegisterScene("SCN_Mission_02", () => SceneBuilder.Create<NextSceneController>("MissionController"));
            EngineLoop.RegisterScene("SCN_MissionSelection", () => SceneBuilder.Create<NextSceneController>("MissionSelectionController"));
            LocalizationManager.AddLanguage("English");
            m_GameManager = Boot.Start();
            FillLibraries();
            // Waits for the boot to reach the menu, with 30 as the loop's upper bound, before the
            // slot is opened.
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SCN_Menu", 30));

            m_GameManager.m_SaveManager.LoadSlotData(0);
            m_PlayerInfo = m_GameManager.m_SaveManager.BindSlotData<PlayerInfo>("PlayerInfo");
            m_PlayerInfo.Init();
            // Sets the phase id directly so that CurrentPhase resolves to phase 2, whose default
            // deploy is the Sniper in slot 4 and the Rebels in slots 2 and 8.
            SceneBuilder.Set(m_PlayerInfo, "m_CurrentPhaseId", 2); // the phase the player picked on the map
            MissionData data = ScriptableObject.CreateInstance<MissionData>();
            data.m_PhaseId = 2;
            data.Init(2);
            data.m_ActData = ScriptableObject.CreateInstance<ActData>();
            data.m_ActData.m_DeployBackgroundImage = Resources.Load<Sprite>("UI/DeployAct1");
            m_PlayerInfo.addData(data);
            m_Mission = m_PlayerInfo.GetMissionInfo(2);
            // Runs after PlayerInfo exists but before the mission is queued and Deploy starts, so
            // the controller reads the changed slot.
            if (savedSlot != null)
            {
                savedSlot(m_PlayerInfo.CurrentPhase);
            }
            // Clears the channel so the mission queued next is its only message.
            MessagingManager.Instance.ClearChannel("Data");
            MessagingManager.Instance.QueueMessage("Data", new MissionInfoEvent(m_Mission));

            m_GameManager.ChangeState(new Deploy());
            // Waits until the controller exists and has its UI linked, then runs five more frames
            // so the screen fills in before the tests read it.
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<DeployController>() != null
                && SceneBuilder.Get(Object.FindObjectOfType<DeployController>(), "m_DeployUI") != null, 60));
            EngineLoop.Run(5);
            m_UI = Object.FindObjectOfType<DeployUI>();
            // The loading screen must be hidden by now, or the screen would not be playable.
            Assert.False(((GameObject)SceneBuilder.Get(m_GameManager, "m_LoadingScreen")).activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>
        /// Maps a team or role name to the int layer that UnitData and UnitInfo store.
        /// </summary>
        private static int Team(string name) { return GameManager.Instance.TeamLayerManager.NameToLayer(name); }

        private static int Role(string name) { return GameManager.Instance.RoleLayerManager.NameToLayer(name); }

        /// <summary>
        /// The unit and talent data the boot scene would hold: the units of the default squads and
        /// a Sovereigns auto, one portrait set for the Rebels, two talents for each of levels 2 and 3.
        /// </summary>
        private static void FillLibraries()
        {
            List<UnitData> units = new List<UnitData>();
            foreach (string role in new[] { "Soldier", "Medic", "Engineer", "Pilot" })
            {
                units.Add(Unit("Heroe", role, 10, 5));
            }
            units.Add(Unit("Mountain", "Sniper", SNIPER_CP, 7));
            units.Add(Unit("Mountain", "Rebel", REBEL_CP, 4));
            units.Add(Unit("Sovereigns", "AutoTapir", AUTO_CP, 9));
            units[5].m_PrefebId = 50;
            UnitLibrary unitLibrary = GameManager.Instance.UnitLibrary;
            SceneBuilder.Set(unitLibrary, "m_UnitData", units.ToArray());
            SceneBuilder.Set(unitLibrary, "m_Portraits", new[]
            {
                new SpriteData { m_PrefabId = 50, m_SpritesRef = new[] { new SpriteRef { m_DeploySpriteRef = "Portraits/RebelDeploy", m_RewardSpriteRef = "Portraits/RebelReward" } } }
            });

            SceneBuilder.Set(GameManager.Instance.TalentLibrary, "m_TalentData", new TalentData[]
            {
                Talent(LEVEL2_A, 2, new StatusSet { m_Attack = 3 }),
                Talent(LEVEL2_B, 2, new StatusSet { m_Hp = 5 }),
                Talent("Veteran", 3, new StatusSet { m_Defense = 2 }),
                Talent("Swift", 3, new StatusSet { m_Move = 1 }),
            });
        }

        private static UnitData Unit(string team, string role, int cp, int attack)
        {
            UnitData data = ScriptableObject.CreateInstance<UnitData>();
            data.m_Team = Team(team);
            data.m_Role = Role(role);
            data.m_BaseStatus = new StatusSet { m_CP = cp, m_Attack = attack, m_Hp = 20, m_Move = 3, m_Reach = 1 };
            data.m_BaseModifiers = new[] { new StatusSet() };
            data.m_ButtonSprite = Resources.Load<Sprite>("Units/" + team + role);
            return data;
        }

        private static TalentData Talent(string name, int level, StatusSet modifiers)
        {
            // Each talent is a BonusTalent whose modifiers are added to the unit's stats once the
            // talent is taken.
            BonusTalent talent = ScriptableObject.CreateInstance<BonusTalent>();
            talent.m_TalentName = name;
            talent.m_LevelRequired = level;
            talent.m_Modifiers = modifiers;
            return talent;
        }

        /// <summary>The Rebel of slot 2 won a level in its last mission: its level-2 talents wait for a choice.</summary>
        private static void LevelUpPending(PhaseInfo phase)
        {
            // Marks only the two level-2 talents available; the level-3 ones stay unavailable.
            UnitInfo rebel = phase.m_CurrentDeploy[2];
            rebel.m_CurrentLevel = 2;
            foreach (TalentInfo talent in rebel.m_TalentsSet.Where(t => t.m_TalentName == LEVEL2_A || t.m_TalentName == LEVEL2_B))
            {
                talent.m_Available = true;
            }
        }

        #endregion

        #region Acting and reading as the player sees the screen

        private DeployGridButton[] Grid { get { return (DeployGridButton[])SceneBuilder.Get(m_UI, "m_GridButtons"); } }

        private UnitInfo[] Deployed { get { return m_PlayerInfo.GetCurrentDeploy(); } }

        private List<UnitCard> ShownCards
        {
            // Inactive cards are skipped, so only cards the current tab shows are counted.
            get { return ((List<UnitCard>)SceneBuilder.Get(m_UI, "m_UnitCards")).Where(c => c.gameObject.activeSelf).ToList(); }
        }

        /// <summary>
        /// Single throws unless exactly one shown card belongs to the unit, so the unit's tab must
        /// be showing.
        /// </summary>
        private UnitCard CardOf(UnitInfo unit) { return ShownCards.Single(c => c.UnitInfo == unit); }

        private string CPShown { get { return ((TextMeshProUGUI)SceneBuilder.Get(m_UI, "m_CPText")).text; } }

        private static void Tap(Button button)
        {
            // Clicks through the button's listeners, then runs five frames so the UI catches up.
            button.onClick.Invoke();
            EngineLoop.Run(5);
        }

        private static Button ButtonNamed(string name) { return GameObject.Find(name).GetComponent<Button>(); }

        private static Button CardButton(UnitCard card) { return ((ButtonContext)SceneBuilder.Get(card, "m_ButtonContext")).m_Button; }

        /// <summary>Taps a role tab; the tabs sit in a toggle group, so the one that was on goes off.</summary>
        private void ShowTab(string role)
        {
            // Turns on exactly one toggle, the one whose role matches, and the rest off, then runs
            // one frame for the change to apply.
            foreach (Toggle toggle in ((UnitTypeToggle[])SceneBuilder.Get(m_UI, "m_Toggles")).Select(t => t.GetComponent<Toggle>()))
            {
                toggle.isOn = toggle.GetComponent<UnitTypeToggle>().m_Role == role;
            }
            EngineLoop.Step();
        }

        /// <summary>A drag as Unity's event system delivers it: begin and drag on the slot grabbed, drop on the slot under the pointer, end on the slot grabbed.</summary>
        private void Drag(int from, int to)
        {
            PointerEventData data = new PointerEventData(EventSystem.current);
            DragOnGridDeploy grabbed = Grid[from].GetComponent<DragOnGridDeploy>();
            // A fixed pointer position, so the drag does not depend on where the mouse was left.
            Input.mousePosition = new Vector3(Screen.width * 0.2f, Screen.height * 0.5f, 0f);
            grabbed.OnBeginDrag(data);
            grabbed.OnDrag(data);
            Grid[to].GetComponent<DragOnGridDeploy>().OnDrop(data);
            grabbed.OnEndDrag(data);
            EngineLoop.Run(5);
        }

        private string Warning()
        {
            GameObject confirm = (GameObject)SceneBuilder.Get(m_UI, "m_ConfirmWarning");
            GameObject alert = (GameObject)SceneBuilder.Get(m_UI, "m_AlertWarning");
            // At most one of the two warnings may show at a time; with none showing the result is
            // null.
            Assert.False(confirm.activeSelf && alert.activeSelf);
            string field = confirm.activeSelf ? "m_ConfirmWarningLocalize" : alert.activeSelf ? "m_AlertWarningLocalize" : null;
            return field == null ? null : ((Localize)SceneBuilder.Get(m_UI, field)).Term;
        }

        #endregion

        [Fact]
        public void DeployListsTheSlotsUnitsByRoleAndTheCardsAndDragsChangeTheGrid()
        {
            // Gives the Rebel data an animator controller before Deploy reads it, so the drag can
            // show that the animation follows the unit.
            EnterDeploy(phase => GameManager.Instance.UnitLibrary.Get(Team("Mountain"), Role("Rebel")).m_AnimatorController = new AnimatorOverrideController());
            UnitInfo sniper = Deployed[4], rebel = Deployed[2], secondRebel = Deployed[8];
            int cpLeft = 150 - SNIPER_CP - 2 * REBEL_CP;
            Assert.Equal(cpLeft.ToString(), CPShown);
            Assert.Same(m_Mission.m_Data.m_ActData.m_DeployBackgroundImage, ((Image)SceneBuilder.Get(m_UI, "m_DeployBackgroung")).sprite);
            // The screen opens on the Soldier tab, and no Soldier is available, so no card shows
            // and the empty-list notice is up.
            Assert.Empty(ShownCards);
            Assert.True(((GameObject)SceneBuilder.Get(m_UI, "m_NoUnitsAvailable")).activeSelf);
            Assert.Same(GameManager.Instance.UnitLibrary.Get(Team("Mountain"), Role("Sniper")), sniper.m_Data);
            Assert.Same(sniper.m_Data.m_ButtonSprite, ((Image)SceneBuilder.Get(Grid[4], "m_UnitImage")).sprite);

            ShowTab("Rebel");
            Assert.Equal(new[] { rebel, secondRebel }, ShownCards.Select(c => c.UnitInfo));
            System.Func<string, string[]> names = file => File.ReadAllLines(Path.Combine(Resources.Folder, "Units/Names/" + file + ".txt"));
            System.Func<UnitInfo, string> firstName = unit => unit.m_FullName.Split(' ')[0];
            // The Sniper's first name is expected from the default list and the Rebels' from the
            // Mountain list, with no first name shared between the two Rebels.
            Assert.Contains(firstName(sniper), names("DefaultMaleNames"));
            Assert.Contains(firstName(rebel), names("MountainMaleNames"));
            Assert.Contains(firstName(secondRebel), names("MountainMaleNames"));
            Assert.NotEqual(firstName(rebel), firstName(secondRebel));
            Assert.Equal(rebel.m_FullName, ((TextMeshProUGUI)SceneBuilder.Get(CardOf(rebel), "m_UnitName")).text);
            Assert.Same(Resources.Load<Sprite>("Portraits/RebelDeploy"), ((Image)SceneBuilder.Get(CardOf(rebel), "m_UnitPortrait")).sprite);
            Assert.Equal(0, rebel.m_SpritePortraitId);

            // Tapping a deployed unit's card takes it off its slot and gives its cost back: 110 +
            // 10 = 120.
            Tap(CardButton(CardOf(rebel)));
            Assert.Null(Deployed[2]);
            Assert.Null(Grid[2].UnitInfo);
            Assert.Equal((cpLeft + REBEL_CP).ToString(), CPShown);

            // Selecting empty slot 6 first makes the next card tap deploy there, and the cost
            // comes off again, back to 110.
            Tap(Grid[6].GetComponent<Button>());
            Tap(CardButton(CardOf(rebel)));
            Assert.Same(rebel, Deployed[6]);
            Assert.Same(rebel, Grid[6].UnitInfo);
            Assert.Equal(cpLeft.ToString(), CPShown);

            // Dragging onto an occupied slot swaps the two units, both in PlayerInfo and on the
            // grid, and leaves CP unchanged.
            Drag(4, 6);
            Assert.Same(sniper, Deployed[6]);
            Assert.Same(rebel, Deployed[4]);
            Assert.Same(sniper, Grid[6].UnitInfo);
            Assert.Same(rebel, Grid[4].UnitInfo);
            // The rebel's animation moves with it; the sniper's slot shows its sprite alone.
            System.Func<int, RuntimeAnimatorController> playing = i => ((Image)SceneBuilder.Get(Grid[i], "m_UnitImage")).GetComponent<Animator>().runtimeAnimatorController;
            Assert.Same(rebel.m_Data.m_AnimatorController, playing(4));
            Assert.Null(playing(6));
            Assert.Equal(cpLeft.ToString(), CPShown);

            // Dropped back on the slot it came from, the unit stays there.
            Drag(8, 8);
            Assert.Same(secondRebel, Deployed[8]);
            Assert.Same(secondRebel, Grid[8].UnitInfo);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ConfirmWarnsInOrderUntilTheLineUpIsReady()
        {
            UnitInfo auto = null;
            // The phase starts 5 CP over the limit, with the Rebel in slot 2 waiting for a talent
            // choice and an available auto.
            EnterDeploy(phase =>
            {
                LevelUpPending(phase);
                phase.m_CurrentCP = -5;
                // An auto taken from the enemy, as the save holds it: still on the enemy's team.
                auto = new UnitInfo
                {
                    m_Team = Team("Republic"), m_Role = Role("AutoTapir"), m_CurrentLevel = 1, m_Name = "autotapir", m_FullName = "autotapir",
                    m_TalentsSet = new List<TalentInfo>(), m_BaseStatusSort = new StatusSet { m_CP = AUTO_CP },
                };
                phase.m_UnitsAvailable.Add(auto);
            });
            UnitInfo sniper = Deployed[4], secondRebel = Deployed[8];
            Button confirm = ButtonNamed("ConfirmButton");
            List<string> warnings = new List<string>();
            // Over the limit with a level-up pending; later steps all leave CP for a cheaper unit
            // unused, so each warning shown beats the ones after it.

            Tap(confirm);
            warnings.Add(Warning());
            ShowTab("Sniper");
            Tap(CardButton(CardOf(sniper)));
            Tap(confirm);
            warnings.Add(Warning());
            ShowTab("Rebel");
            Tap(CardButton(CardOf(secondRebel)));
            Tap(Grid[2].GetComponent<Button>());
            ShowTab("Auto");
            Tap(CardButton(CardOf(auto)));
            Tap(confirm);
            warnings.Add(Warning());
            Tap(CardButton(CardOf(auto)));
            Tap(confirm);
            warnings.Add(Warning());
            ShowTab("Rebel");
            Tap(CardButton(CardOf(secondRebel)));
            Tap(confirm);
            warnings.Add(Warning());

            Assert.Equal(new[]
            {
                "DeployMenu/warning_cp_overlimit", "DeployMenu/warning_levelup", "DeployMenu/warning_only_autos",
                "DeployMenu/warning_no_units_selected", "DeployMenu/warning_still_have_CP",
            }, warnings);
            // The auto's data comes from the Sovereigns library entry even though its own team is
            // Republic.
            Assert.Same(GameManager.Instance.UnitLibrary.Get("Sovereigns", "AutoTapir"), auto.m_Data);
            // Net change: +20 for the Sniper and +10 for the replaced Rebel; the auto and the
            // second Rebel went off and back on or came and went, so -5 + 30 = 25.
            Assert.Equal((-5 + SNIPER_CP + REBEL_CP).ToString(), CPShown);
            // None of the confirms went ahead, so the game is still in Deploy.
            Assert.IsType<Deploy>(m_GameManager.GetCurrentState());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ConfirmAnywayKeepsTheDeployInPlayerInfoAndStartsTheMissionWithIt()
        {
            EnterDeploy();
            UnitInfo sniper = Deployed[4], secondRebel = Deployed[8];
            ShowTab("Rebel");
            // With the second Rebel off and the Sniper dragged from slot 4 to empty slot 0, CP is
            // 150 - 20 - 10 = 120, enough to draw the unspent-CP warning.
            Tap(CardButton(CardOf(secondRebel)));
            Drag(4, 0);
            Tap(ButtonNamed("ConfirmButton"));
            Assert.Equal("DeployMenu/warning_still_have_CP", Warning());

            Tap(ButtonNamed("ConfirmAnywayButton"));

            // Confirming anyway starts Combat and loads the mission scene.
            Assert.IsType<Combat>(m_GameManager.GetCurrentState());
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SCN_Mission_02", 60));
            // Read through a fresh bind of the slot data, so the checks see what the save manager
            // holds after the confirm.
            UnitInfo[] deploy = m_GameManager.m_SaveManager.BindSlotData<PlayerInfo>("PlayerInfo").GetCurrentDeploy();
            Assert.Same(sniper, deploy[0]);
            Assert.Null(deploy[4]);
            Assert.Null(deploy[8]);
            Assert.Equal(150 - SNIPER_CP - REBEL_CP, m_PlayerInfo.CurrentPhase.m_CurrentCP);
            // The mission is put back on "Data" for the mission scene to read.
            Assert.Same(m_Mission, MessagingManager.Instance.DequeueMessage("Data").m_Data);
            Assert.Empty(EngineLoop.Exceptions);

            // A full line-up counts as one of a kind (an achievement at the win) only with no
            // role twice, the first two slots included.
            for (int i = 1; i < deploy.Length; i++)
            {
                // Slot 1 repeats slot 0's role and every other slot gets a distinct int role, so
                // the first two slots are the only duplicate.
                deploy[i] = new UnitInfo { m_Role = i == 1 ? sniper.m_Role : i };
            }
            Assert.False(m_PlayerInfo.HasUniqueUnitsDeploy());
            deploy[1].m_Role = Role("Soldier");
            Assert.True(m_PlayerInfo.HasUniqueUnitsDeploy());
        }

        [Fact]
        public void NewUnitsTakeTheirNamesFromTheListsLinesAndSkipTheEmptyLastLine()
        {
            EnterDeploy();
            // Each list is one name followed by a newline; all three units get that name, so the
            // empty text after the last newline is never picked.
            UnitNameGender names = new UnitNameGender { m_Names = new TextAsset("Amaru\n"), m_LastNames = new TextAsset("Mamani\n") };
            UnitNameList list = ScriptableObject.CreateInstance<UnitNameList>();
            list.m_DefaultNames = list.m_MountainNames = new UnitNameGroup { m_MaleNames = names, m_FemaleNames = names };
            SceneBuilder.Set(GameManager.Instance.UnitNameListLibrary, "m_NameList", list);
            GameManager.Instance.UnitNameListLibrary.Init(Role("Rebel"));

            // Init again rebuilds the phases with the new name list; phase 2 is at index 1.
            m_PlayerInfo.Init();

            UnitInfo[] deploy = m_PlayerInfo.m_Phases[1].m_CurrentDeploy;
            Assert.Equal(new[] { "Amaru Mamani", "Amaru Mamani", "Amaru Mamani" }, new[] { deploy[4], deploy[2], deploy[8] }.Select(u => u.m_FullName));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ReturnGoesBackToMissionSelectionWithTheMission()
        {
            EnterDeploy();

            Tap(ButtonNamed("ReturnButton"));

            Assert.IsType<MissionSelection>(m_GameManager.GetCurrentState());
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SCN_MissionSelection", 60));
            // Leaving also puts the mission back on "Data", for mission selection to read.
            Assert.Same(m_Mission, MessagingManager.Instance.DequeueMessage("Data").m_Data);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ALevelUpShowsTheTalentChoicesAndTheChosenOneRaisesTheUnitAndIsSaved()
        {
            EnterDeploy(LevelUpPending);
            UnitInfo rebel = Deployed[2];
            ShowTab("Rebel");
            UnitCard card = CardOf(rebel);
            Image notification = (Image)SceneBuilder.Get(Grid[2], "m_NotificationImage");
            // The pending level-up shows both on the grid slot and on the card.
            Assert.True(notification.gameObject.activeSelf);
            Assert.True(((GameObject)SceneBuilder.Get(card, "m_LevelUpStamp")).activeSelf);

            Tap(CardButton(card));
            // Forty more frames let the card finish turning to its back side.
            EngineLoop.Run(40);
            Assert.True(((GameObject)SceneBuilder.Get(card, "m_BackSide")).activeSelf);
            UnitSkillHolder[] holders = (UnitSkillHolder[])SceneBuilder.Get(card, "m_SkillHolders");
            // The back side offers exactly the two level-2 talents, in either order.
            Assert.Equal(new[] { LEVEL2_A, LEVEL2_B }, holders.Select(h => rebel.m_TalentsSet[h.TalentID].m_TalentName).OrderBy(n => n));
            UnitSkillHolder sharpshooter = holders.Single(h => rebel.m_TalentsSet[h.TalentID].m_TalentName == LEVEL2_A);
            Assert.Equal("DeployCardAttributes/card_attribute_ATTACK", ((Localize)SceneBuilder.Get(sharpshooter, "m_AttributeText")).Term);
            Assert.Equal("+3", ((TextMeshProUGUI)SceneBuilder.Get(sharpshooter, "m_incrementText")).text);

            GameObject highlight = (GameObject)SceneBuilder.Get(sharpshooter, "m_SelectedButton");
            // Taps toggle the choice on, off and on again; the level-up button appears only once a
            // talent is chosen.
            Tap(sharpshooter.GetComponent<Button>());
            Assert.True(highlight.activeSelf);
            Tap(sharpshooter.GetComponent<Button>());
            Assert.False(sharpshooter.Selected || highlight.activeSelf);
            Tap(sharpshooter.GetComponent<Button>());
            Button levelUp = (Button)SceneBuilder.Get(card, "m_LevelUpButton");
            Assert.True(levelUp.gameObject.activeSelf);
            levelUp.onClick.AddListener(card.ShowFront); // the prefab's inspector wiring
            Tap(levelUp);
            // Ninety frames let the level-up and the turn back to the front finish before the
            // checks.
            EngineLoop.Run(90);

            TalentInfo chosen = rebel.m_TalentsSet[sharpshooter.TalentID];
            Assert.True(chosen.m_Aquired);
            // Taking one talent ends the choice: no talent on the unit stays available.
            Assert.DoesNotContain(rebel.m_TalentsSet, t => t.m_Available);
            Assert.Equal(4 + 3, rebel.CurrentStatus.m_Attack);
            // Attack 4 + 3 = 7 is shown with two digits.
            Assert.Equal("07", ((TextMeshProUGUI)SceneBuilder.Get(card, "m_AttackText")).text);
            Assert.True(((GameObject)SceneBuilder.Get(card, "m_FrontSide")).activeSelf);
            Assert.False(((GameObject)SceneBuilder.Get(card, "m_LevelUpStamp")).activeSelf);
            Assert.False(notification.gameObject.activeSelf);
            JObject saved = JObject.Parse(File.ReadAllText(Path.Combine(DataFolder, "slot0.save")));
            // Phase 2 sits at index 1 of the saved phases, and the Rebel at slot 2 of its deploy.
            JToken savedTalent = saved["m_Data"]["PlayerInfo"]["m_Phases"][1]["m_CurrentDeploy"][2]["m_TalentsSet"][sharpshooter.TalentID];
            Assert.Equal(LEVEL2_A, (string)savedTalent["m_TalentName"]);
            Assert.True((bool)savedTalent["m_Aquired"]);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ATalentThatRaisesNoShownStatIsTakenAndTheCardShowsItsNewCost()
        {
            EnterDeploy(phase =>
            {
                LevelUpPending(phase);
                ((TalentData[])SceneBuilder.Get(GameManager.Instance.TalentLibrary, "m_TalentData"))[0].m_Modifiers = new StatusSet { m_CP = -2 };
            });
            ShowTab("Rebel");
            UnitCard card = CardOf(Deployed[2]);
            Tap(CardButton(card));
            EngineLoop.Run(40);
            UnitSkillHolder thrifty = ((UnitSkillHolder[])SceneBuilder.Get(card, "m_SkillHolders")).Single(h => Deployed[2].m_TalentsSet[h.TalentID].m_TalentName == LEVEL2_A);
            Tap(thrifty.GetComponent<Button>());
            Button levelUp = (Button)SceneBuilder.Get(card, "m_LevelUpButton");
            levelUp.onClick.AddListener(card.ShowFront);
            Tap(levelUp);
            EngineLoop.Run(90);

            // The cost drops from 10 to 8 and shows with two digits as "08".
            Assert.Equal((REBEL_CP - 2).ToString("00"), ((TextMeshProUGUI)SceneBuilder.Get(card, "m_CostText")).text);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
