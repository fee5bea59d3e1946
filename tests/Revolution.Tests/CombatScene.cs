// CombatScene: a battle built from the game's real components and entered as the game enters it.
//
// API:
//   var setup = new CombatScene.Setup();          // an 8x8 map of plain tiles, deploy block at (1,3)
//   setup.Walls.Add((x, y));                      // impassable tiles (TileData move cost -1)
//   setup.Terrain[(x, y)] = tileData;             // other terrain (e.g. with m_ModifierSet)
//   setup.Squad[slot] = CombatScene.Soldier();    // the deployed squad, 9 deploy slots (3x3 block:
//                                                 //   slot = row*3+col, tile (DeployX+col, DeployY-row))
//   setup.Squad[slot] = CombatScene.Auto().With(u => u.Crew = CombatScene.Pilot());  // a piloted auto
//   setup.Enemies.Add(new CombatScene.Enemy(CombatScene.Soldier("Republic"), x, y));  // a goal target
//   setup.Enemies.Add(CombatScene.Enemy.Tower(x, y)) / CombatScene.Enemy.EmptyAuto(x, y)
//   new CombatScene.Enemy(CombatScene.Auto("Republic"), x, y) { Pilot = CombatScene.Pilot("Republic") }
//   setup.ExtraData (UnitData the library must also know, e.g. the auto of a boarding pilot's team)
//   setup.Goal / setup.Retake (+ setup.RetakeRules) / setup.Intro (camera path points) /
//   setup.Configure (last touch on the mission scene, run inside its build)
//   setup.Controller = typeof(CombatControllerFinalBoss)  (the scene's combat controller; default CombatController)
//   spec.Controller = typeof(OsoController)  (a unit prefab's controller other than its kind's, e.g. the Oso auto)
//   CombatScene.Battle b = CombatScene.Start(setup);
//       Boot.Start + menu, libraries (units, talents, teams, map materials), unit prefabs registered
//       with EngineLoop.RegisterResource and listed in the PoolManager, PlayerInfo in slot 0 with
//       the squad (mission 1 of phase 1), the MissionInfo queued on "Data" as a MissionInfoEvent,
//       then GameManager.ChangeState(new Combat(missionInfo)); frames run until the player's first
//       turn is open (setup.RunToPlayerTurn, default true).
//   b.Game, b.Combat (CombatController), b.Map, b.Hud, b.UI, b.Camera, b.Mission, b.Player, b.Data
//   b.TowerArt (the map's tower renderers), b.IntroPoints
//   b.Tile(x, y), b.UnitAt(x, y), b.Squad(i) (controller of deploy slot i), b.Enemies (AI units)
//   b.Shown(tile)  -> the DisplayType the tile is drawn with (read from its material)
//   b.Tap(tile or unit)  -> a Fire1 press and release over it (Input.mousePosition, Camera.main,
//                           Physics.Raycast as InputHandler and CombatController read them)
//   b.Press(actionType[, pilotButton])  -> clicks the shown action button of that action
//   b.Click(button)  -> a HUD button's click (e.g. b.Hud.TurnControl.m_EndTurn)
//   b.Frames(n), b.Until(cond, maxFrames), b.Seconds(s)
//   b.PlayerTurnOpen  -> the player's team is current, taps are accepted and nothing is performing
//   CombatScene.Get<T>(obj, "member"), CombatScene.Call(obj, "Method", args)  -> the game's internals
// The scene also holds: the HUD's animator states (MenuIn/MenuOut behaviours, MenuOut -> Idle and
// Turn -> MenuOut exit transitions), its UIArrowController (target and empty-auto arrow prefabs,
// five CombatFeedbacks) under the HUD, the turn buttons' onClick wired to the HUD (EndTurn,
// FastenTurn, NextUnit), the four inspect/interaction panels (action buttons only on the
// interaction ones, the pilot button OnlyAttackAction), each action's button colour
// (CombatScene.ActionColors), a VFXController, the "Combat" playlist (act_2, act_1, act_3).
// Units: CombatScene.Soldier/Medic/Engineer/Pilot/Auto/TowerUnit(team) give a UnitSpec (role, team,
// kind, stats, level, xp, actions, base talent, AI Decisions); Stats set HP/attack/defense/luck/
// move/reach exactly (no random spread, so outcomes are certain). Specs with the same team and role
// share one UnitData (the first one's). Every unit has an Intelligence (no decisions: it waits).
using System;
using System.Collections.Generic;
using System.Linq;
using Revolution.Game;
using Revolution.Game.AI;
using Revolution.Game.Data;
using Revolution.Game.Data.Mission;
using Revolution.Game.GameActions;
using Revolution.Game.GameMenu;
using Revolution.Game.GameTalents;
using Revolution.Game.Info;
using Revolution.Game.Map;
using Revolution.Game.Messaging.Event;
using Revolution.Game.MissionSelection;
using Revolution.Game.Team;
using Revolution.Game.UI;
using Revolution.Game.Unit;
using Revolution.Host;
using Revolution.UI.GameCombat;
using TortaRia.Core.Messaging;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Revolution.Tests
{
    public static class CombatScene
    {
        public const string SCENE = "SCN_Mission_Test";

        public enum Kind { Human, Auto, Tower }

        /// <summary>One unit's data: a UnitData made for its team and role.</summary>
        public class UnitSpec
        {
            public string Role = "Soldier";
            public string Team = "Sovereigns";
            public Kind Kind = Kind.Human;
            public StatusSet Stats = new StatusSet(5, 0, 0, 3, 1, 10, 10);
            public int Level = 1;
            public int Xp;
            public TalentData BaseTalent;
            public bool Target;
            /// <summary>For an auto of the squad: its pilot (none: the auto is deployed empty).</summary>
            public UnitSpec Crew;
            /// <summary>The AI's decisions for units of this data (Intelligence.m_Decisions); none makes an AI unit wait.</summary>
            public DecisionMaker[] Decisions;
            /// <summary>Action types; each becomes one GameAction asset (shared by same-type units of this data).</summary>
            public List<Type> Actions = new List<Type> { typeof(MoveAction), typeof(AttackAction), typeof(CounterAttackAction), typeof(WaitAction), typeof(CancelAction) };
            /// <summary>The prefab's controller when not its kind's own (e.g. typeof(OsoController) for an Auto).</summary>
            public Type Controller;
            public UnitSpec With(Action<UnitSpec> change) { change(this); return this; }
        }

        public static UnitSpec Soldier(string team = "Sovereigns") => new UnitSpec { Role = "Soldier", Team = team };
        public static UnitSpec Medic(string team = "Sovereigns") => new UnitSpec { Role = "Medic", Team = team, BaseTalent = Talent<MedicTalent>("medic", 1) }.With(u => u.Actions.Add(typeof(HealAction)));
        public static UnitSpec Engineer(string team = "Sovereigns") => new UnitSpec { Role = "Engineer", Team = team, BaseTalent = Talent<EngenieerTalent>("engineer", 1) }.With(u => u.Actions.Add(typeof(RepairAction)));
        public static UnitSpec Pilot(string team = "Sovereigns") => new UnitSpec { Role = "Pilot", Team = team }.With(u => u.Actions.Add(typeof(JoinInAction)));
        public static UnitSpec Auto(string team = "Sovereigns") => new UnitSpec { Role = "AutoTapir", Team = team, Kind = Kind.Auto, Stats = new StatusSet(6, 1, 0, 3, 1, 20, 10) }.With(u => u.Actions.Add(typeof(EjectAction)));
        public static UnitSpec TowerUnit(string team = "Republic") => new UnitSpec { Role = "Rebel", Team = team, Kind = Kind.Tower, Stats = new StatusSet(4, 0, 0, 0, 2, 10, 10), Actions = new List<Type> { typeof(AttackAction), typeof(CounterAttackAction), typeof(WaitAction) } };

        public static T Talent<T>(string name, int level) where T : TalentData
        {
            T talent = ScriptableObject.CreateInstance<T>();
            talent.m_TalentName = name;
            talent.m_LevelRequired = level;
            return talent;
        }

        /// <summary>An enemy spawn: the unit, its tile, and for an auto its pilot's role.</summary>
        public class Enemy
        {
            public UnitSpec Unit;
            public UnitSpec Pilot;
            public int X, Y;
            /// <summary>A goal target (DestroyRule counts them; with none the goal is met at once).</summary>
            public bool Target = true;
            /// <summary>For a retake: the rules may pick its team at random (the asset's default); off here.</summary>
            public bool RandomRetakeTeam;
            public Enemy(UnitSpec unit, int x, int y) { Unit = unit; X = x; Y = y; }
            public static Enemy Tower(int x, int y, string team = "Republic") => new Enemy(TowerUnit(team), x, y) { Target = false };
            /// <summary>An auto with no pilot (spawn role "Auto"); any side's pilot may board it.</summary>
            public static Enemy EmptyAuto(int x, int y, string team = "Republic") => new Enemy(Auto(team), x, y) { Target = false };
        }

        public class Setup
        {
            public int Width = 8, Height = 8;
            public List<(int x, int y)> Walls = new List<(int x, int y)>();
            /// <summary>Tiles of other terrain (e.g. a TileData with modifiers); the rest are plain (move cost 1).</summary>
            public Dictionary<(int x, int y), TileData> Terrain = new Dictionary<(int x, int y), TileData>();
            public int DeployX = 1, DeployY = 3;
            public UnitSpec[] Squad = new UnitSpec[9];
            public List<Enemy> Enemies = new List<Enemy>();
            public MissionGoalDescriptor Goal;
            public bool Retake;
            /// <summary>For a retake: the spawn rules asset (registered as Resources "RetakeRules/Revolution_Retake_Spawn_Rules").</summary>
            public RetakeSpawnRules RetakeRules;
            /// <summary>Intro camera path points (tile coordinates); empty skips the path.</summary>
            public List<(int x, int y)> Intro = new List<(int x, int y)> { (4, 4) };
            /// <summary>Extra units' data the library must know (e.g. an auto for the boarding pilot's team).</summary>
            public List<UnitSpec> ExtraData = new List<UnitSpec>();
            public bool RunToPlayerTurn = true;
            public Action Configure;
            /// <summary>The scene's combat controller: CombatController or one of its special-level subclasses.</summary>
            public Type Controller = typeof(CombatController);
        }

        public class Battle
        {
            public GameManager Game;
            public CombatController Combat;
            public MapController Map;
            public CombatHUDController Hud;
            public CombatUIController UI;
            public CameraController Camera;
            public MissionInfo Mission;
            public PlayerInfo Player;
            public Setup Setup;
            public Dictionary<string, UnitData> Data;
            public MapDisplayMaterialsData Materials;
            /// <summary>The map's tower art renderers (what towers take as their renderer), in spawn order.</summary>
            public List<Renderer> TowerArt = new List<Renderer>();
            public List<Transform> IntroPoints = new List<Transform>();

            public TileController Tile(int x, int y) => Map.m_Map[x, y];
            public UnitController UnitAt(int x, int y) => Get<UnitController>(Tile(x, y), "m_UnitInTile");
            public UnitController Squad(int slot) => Player.GetCurrentDeploy()[slot].m_Controller;
            public List<UnitController> Enemies => Combat.EnemyTeam.AllUnitsAlive;

            public bool PlayerTurnOpen => Combat.IsTurnEnabled && Combat.CurrentTeam == Combat.PlayerTeam
                                          && !Combat.PlayerTeam.HasUnitPerformingAction();

            /// <summary>The DisplayType a tile is drawn with, read off its material.</summary>
            public DisplayType Shown(TileController tile)
            {
                return (DisplayType)Array.IndexOf(Materials.m_Materials, tile.m_TileGrassMesh.sharedMaterial);
            }

            public void Tap(Component target)
            {
                Vector3 screen = UnityEngine.Camera.main.WorldToScreenPoint(target.transform.position + Vector3.up * 0.05f);
                Input.mousePosition = new Vector3(screen.x, screen.y, 0);
                Input.SetButton("Fire1", true);
                EngineLoop.Step();
                Input.SetButton("Fire1", false);
                EngineLoop.Step();
            }

            /// <summary>
            /// Clicks the shown action button for this action (found by its colour, the
            /// all-actions button before the pilot-only one); false when none is shown.
            /// </summary>
            public bool Press(Type action, bool pilotButton = false)
            {
                Color color = ActionColors[action].color;
                ButtonActionInfoComponent button = UI.GetComponentsInChildren<ButtonActionInfoComponent>()
                    .Where(x => Get<UnityEngine.UI.Image>(x, "m_Neon").color.Equals(color))
                    .OrderBy(x => (x.m_ButtonActionType == ButtonActionType.OnlyAttackAction) != pilotButton)
                    .FirstOrDefault();
                if (button == null)
                {
                    return false;
                }
                Get<UnityEngine.UI.Button>(button, "m_BtnAction").onClick.Invoke();
                return true;
            }

            /// <summary>The HUD button's click (e.g. "m_EndTurn" of the turn control) as the player gives it.</summary>
            public void Click(UnityEngine.UI.Button button) => button.onClick.Invoke();

            public void Frames(int n) => EngineLoop.Run(n);
            public void Seconds(float s) => EngineLoop.Run(Mathf.CeilToInt(s * 60f));
            public bool Until(Func<bool> cond, int maxFrames = 600) => EngineLoop.RunUntil(cond, maxFrames);
        }

        /// <summary>Builds the battle (see the file comment) and returns it.</summary>
        public static Battle Start(Setup setup)
        {
            Battle b = new Battle { Setup = setup };
            EngineLoop.RegisterScene(SCENE, () => BuildMissionScene(b));
            b.Game = Boot.Start();
            if (!EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SCN_Menu", 60))
            {
                throw new InvalidOperationException("menu did not open");
            }
            EngineLoop.Step();

            SetupLibraries(b);

            b.Game.m_SaveManager.LoadSlotData(0);
            b.Player = b.Game.m_SaveManager.BindSlotData<PlayerInfo>("PlayerInfo");
            b.Player.m_NeedToInitialize = false;
            b.Player.m_Phases = new PhaseInfo[2];
            for (int p = 0; p < 2; p++)
            {
                PhaseInfo phase = new PhaseInfo { m_PhaseId = p + 1, m_CurrentCP = 150, m_UnitsAvailable = new List<UnitInfo>(), m_CurrentDeploy = new UnitInfo[9] };
                phase.m_MissionsInfo = Enumerable.Range(0, 15).Select(i => new MissionInfo { m_MissionID = i, m_MissionState = MissionState.BLOCKED }).ToArray();
                b.Player.m_Phases[p] = phase;
            }
            PhaseInfo current = b.Player.CurrentPhase;
            for (int i = 0; i < 9; i++)
            {
                UnitSpec spec = setup.Squad[i];
                if (spec == null)
                {
                    continue;
                }
                UnitInfo info = new UnitInfo();
                Call(info, "SetInitial", spec.Team, spec.Role);
                info.m_CurrentLevel = info.m_PreviousLevel = spec.Level;
                info.m_CurrentXp = info.m_PreviousXp = spec.Xp;
                info.m_Target = spec.Target;
                if (spec.Crew != null)
                {
                    info.m_PilotInfo = new UnitInfo();
                    Call(info.m_PilotInfo, "SetInitial", spec.Crew.Team, spec.Crew.Role);
                }
                current.m_UnitsAvailable.Add(info);
                current.m_CurrentDeploy[i] = info;
            }

            MissionData data = ScriptableObject.CreateInstance<MissionData>();
            data.m_MissionID = 1;
            data.m_PhaseId = 1;
            data.m_SceneToLoad = SCENE;
            data.m_MissionName = "Test mission";
            data.m_ActData = ScriptableObject.CreateInstance<ActData>();
            data.m_Goal = setup.Goal ?? ScriptableObject.CreateInstance<DestroyDescriptor>();
            data.m_Goal.m_GoalName = "goal_destroy";
            data.m_RetakeGoal = data.m_Goal;
            data.m_MissionsToEnable = new int[0];
            MissionInfo mission = current.m_MissionsInfo[1];
            mission.m_Data = data;
            mission.m_MissionState = setup.Retake ? MissionState.RETAKE : MissionState.AVAILABLE;
            b.Mission = mission;

            if (setup.RetakeRules != null)
            {
                EngineLoop.RegisterResource("RetakeRules/Revolution_Retake_Spawn_Rules", setup.RetakeRules);
            }

            MessagingManager.Instance.ClearChannel("Data");
            MessagingManager.Instance.QueueMessage("Data", new MissionInfoEvent(mission));
            b.Game.ChangeState(new Combat(mission));

            if (!EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == SCENE && b.Combat != null && UnityEngine.Object.FindObjectOfType<PlayerController>() != null, 120))
            {
                throw new InvalidOperationException("mission scene did not load");
            }
            if (setup.RunToPlayerTurn && !b.Until(() => b.PlayerTurnOpen, 1200))
            {
                throw new InvalidOperationException("the player's turn did not open: " + string.Join("\n", EngineLoop.Exceptions.Select(e => e.ToString())));
            }
            return b;
        }

        private const int ARRAY_PARTS = 5;

        /// <summary>Each action's button colour in the combat UI (distinct, so a button tells its action).</summary>
        public static readonly Dictionary<Type, (string field, Color color)> ActionColors = new Dictionary<Type, (string field, Color color)>
        {
            { typeof(AttackAction), ("m_AttackColor", new Color(1, 0, 0, 1)) },
            { typeof(HealAction), ("m_HealColor", new Color(0, 1, 0, 1)) },
            { typeof(RepairAction), ("m_RepairColor", new Color(0, 0, 1, 1)) },
            { typeof(JoinInAction), ("m_JoinInColor", new Color(1, 1, 0, 1)) },
            { typeof(EjectAction), ("m_EjectColor", new Color(0, 1, 1, 1)) },
            { typeof(MoveAction), ("m_MoveColor", new Color(1, 0, 1, 1)) },
            { typeof(WaitAction), ("m_WaitColor", new Color(0.5f, 0.5f, 0.5f, 1)) },
            { typeof(CancelAction), ("m_CancelColor", new Color(0.2f, 0.2f, 0.2f, 1)) },
        };

        private static void Finish(Component part, int depth, Dictionary<Type, Component> known)
        {
            // An action button holds its label (a Localize) in a child.
            if (part is ButtonActionInfoComponent)
            {
                ((ButtonActionInfoComponent)part).m_ButtonActionType = ButtonActionType.AllActions;
                MakeUIObject(typeof(I2.Loc.Localize), "Label", part.transform);
            }
            Wire(part, depth, known);
        }

        /// <summary>
        /// A child object with a RectTransform and component T (filled by SceneBuilder; the engine
        /// adds what T requires), as the UI objects of a scene are made.
        /// </summary>
        public static Component MakeUIObject(Type type, string name, Transform parent)
        {
            Component component = null;
            EngineLoop.Build(() =>
            {
                GameObject go = new GameObject(name, typeof(RectTransform));
                go.transform.SetParent(parent, false);
                component = (Component)typeof(SceneBuilder).GetMethod("Add").MakeGenericMethod(type).Invoke(null, new object[] { go });
            });
            return component;
        }

        #region Reading the game's internal members

        /// <summary>A field or property of any visibility (searched up the base types).</summary>
        public static T Get<T>(object target, string member)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(member, Flags);
                if (f != null)
                {
                    return (T)f.GetValue(target);
                }
                var p = t.GetProperty(member, Flags);
                if (p != null)
                {
                    return (T)p.GetValue(target);
                }
            }
            throw new ArgumentException(target.GetType().Name + " has no member " + member);
        }

        /// <summary>Calls a method of any visibility by name (the overload with that many arguments).</summary>
        public static object Call(object target, string method, params object[] args)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethods(Flags).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length
                    && x.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i]) || p.ParameterType.IsByRef).All(ok => ok));
                if (m != null)
                {
                    try
                    {
                        return m.Invoke(target, args);
                    }
                    catch (System.Reflection.TargetInvocationException e)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }
            throw new ArgumentException(target.GetType().Name + " has no method " + method);
        }

        private const System.Reflection.BindingFlags Flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
            | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;

        #endregion

        #region Libraries and prefabs

        private static void SetupLibraries(Battle b)
        {
            Setup s = b.Setup;
            GameManager gm = b.Game;

            // Units: one UnitData per team and role, each with its own prefab.
            List<UnitSpec> specs = s.Squad.Where(u => u != null).Concat(s.Squad.Where(u => u != null && u.Crew != null).Select(u => u.Crew))
                .Concat(s.Enemies.Select(e => e.Unit)).Concat(s.Enemies.Where(e => e.Pilot != null).Select(e => e.Pilot))
                .Concat(s.ExtraData).ToList();
            b.Data = new Dictionary<string, UnitData>();
            List<object> pooled = new List<object>();
            Type pooledType = typeof(PoolManager).GetNestedType("PooledPrefabs", System.Reflection.BindingFlags.NonPublic);
            foreach (UnitSpec spec in specs)
            {
                string key = spec.Team + "/" + spec.Role;
                if (b.Data.ContainsKey(key))
                {
                    continue;
                }
                UnitData data = ScriptableObject.CreateInstance<UnitData>();
                data.name = key;
                data.m_Team = gm.TeamLayerManager.NameToLayer(spec.Team);
                data.m_Role = gm.RoleLayerManager.NameToLayer(spec.Role);
                data.m_BaseStatus = spec.Stats;
                data.m_BaseModifiers = new[] { new StatusSet() };
                data.m_LevelModifier = new StatusSet(1, 1, 0, 0, 0, 2, 0);
                data.m_BaseTalent = spec.BaseTalent;
                data.m_Actions = spec.Actions.Select(t => (GameAction)ScriptableObject.CreateInstance(t)).ToArray();
                data.m_PrefebId = 100 + b.Data.Count;
                b.Data[key] = data;

                string path = "Prefabs/Units/" + key;
                EngineLoop.RegisterResource(path, MakeUnitPrefab(spec.Kind, key.Replace("/", "_"), spec.Decisions, spec.Controller).gameObject);
                object entry = Activator.CreateInstance(pooledType);
                pooledType.GetField("m_Id").SetValue(entry, data.m_PrefebId);
                pooledType.GetField("m_PrefabPath").SetValue(entry, path);
                pooled.Add(entry);
            }
            SceneBuilder.Set(gm.UnitLibrary, "m_UnitData", b.Data.Values.ToArray());

            // The pool list as the boot scene would hold it; the boot made the (empty) pools in Awake.
            Array list = Array.CreateInstance(pooledType, pooled.Count);
            for (int i = 0; i < pooled.Count; i++)
            {
                list.SetValue(pooled[i], i);
            }
            SceneBuilder.Set(gm.PoolManager, "m_PrefabsToPool", list);
            gm.PoolManager.CreateUnitPools();

            // Talents: base talents plus two per level 2 and 3 (SetInitial draws two of each).
            List<TalentData> talents = specs.Select(u => u.BaseTalent).Where(t => t != null).Distinct().ToList();
            for (int level = 2; level <= 3; level++)
            {
                for (int i = 0; i < 2; i++)
                {
                    talents.Add(Talent<BonusTalent>("bonus_" + level + "_" + i, level));
                }
            }
            SceneBuilder.Set(gm.TalentLibrary, "m_TalentData", talents.ToArray());

            // Teams, for the turn banner (indexed by team layer).
            string[] teams = { "Republic", "Sovereigns", "Heroe", "Mountain", "Mercenaries" };
            TeamDescriptor[] descriptors = new TeamDescriptor[teams.Length];
            for (int i = 0; i < teams.Length; i++)
            {
                descriptors[i] = ScriptableObject.CreateInstance<TeamDescriptor>();
                descriptors[i].m_TeamID = i;
                descriptors[i].m_Title = teams[i];
                descriptors[i].m_BannerSprite = (Sprite)Activator.CreateInstance(typeof(Sprite), true);
                descriptors[i].m_BannerSprite.name = "banner_" + teams[i];
            }
            SceneBuilder.Set(gm.TeamLibrary, "m_Teams", descriptors);

            // The combat playlist of the boot scene's MasterAudio, one song per act.
            DarkTonic.MasterAudio.MasterAudio.AddPlaylist("Combat", "act_2", "act_1", "act_3");

            // Map materials: one material per DisplayType, for each of the three acts.
            b.Materials = ScriptableObject.CreateInstance<MapDisplayMaterialsData>();
            b.Materials.m_Materials = Enum.GetNames(typeof(DisplayType)).Select(n => new Material((Shader)null) { name = n }).ToArray();
            gm.m_MapDisplayMaterials = new[] { b.Materials, b.Materials, b.Materials };
        }

        /// <summary>
        /// A unit prefab: the controller with a collider, its UnitVFX (with an animator) and a
        /// sprite child holding the unit's Animator.
        /// </summary>
        private static UnitController MakeUnitPrefab(Kind kind, string name, DecisionMaker[] decisions, Type controller)
        {
            Type type = controller ?? (kind == Kind.Auto ? typeof(AutoController) : kind == Kind.Tower ? typeof(TowerController) : typeof(HumanController));
            UnitController unit = null;
            EngineLoop.Build(() =>
            {
                GameObject go = EngineLoop.CreatePrefab(name, typeof(BoxCollider), typeof(Animator), typeof(UnitVFX), typeof(UnitSFX), type);
                unit = (UnitController)go.GetComponent(type);
                BoxCollider box = go.GetComponent<BoxCollider>();
                box.center = new Vector3(0, 0.5f, 0);
                GameObject sprite = new GameObject("Sprite", typeof(Animator), typeof(SpriteRenderer));
                sprite.transform.SetParent(go.transform, false);
                SceneBuilder.Set(unit, "m_Animator", sprite.GetComponent<Animator>());
                if (kind == Kind.Tower)
                {
                    GameObject main = new GameObject("MainRenderer", typeof(MeshRenderer));
                    main.transform.SetParent(go.transform, false);
                    SceneBuilder.Set(unit, "m_MainRenderer", main.GetComponent<MeshRenderer>());
                }
                // Every unit thinks with its data's decisions (none: the AI unit waits).
                go.AddComponent<Intelligence>().m_Decisions = decisions ?? new DecisionMaker[0];
            });
            return unit;
        }

        #endregion

        #region Mission scene

        private static void BuildMissionScene(Battle b)
        {
            Setup s = b.Setup;

            // Map: tiles under the MapController, each with a collider and a mesh to colour.
            TileData plain = ScriptableObject.CreateInstance<TileData>();
            plain.m_MoveCost = 1;
            plain.m_LocalizeKey = "Terrain/plain";
            TileData wall = ScriptableObject.CreateInstance<TileData>();
            wall.m_MoveCost = -1;
            wall.m_LocalizeKey = "Terrain/wall";
            MapController map = SceneBuilder.Create<MapController>("Map");
            for (int x = 0; x < s.Width; x++)
            {
                for (int y = 0; y < s.Height; y++)
                {
                    TileController tile = SceneBuilder.Create<TileController>("Tile_" + x + "_" + y, map.transform);
                    tile.transform.position = new Vector3(x, 0, y);
                    tile.m_IntPosition = new IntVector2(x, y);
                    SceneBuilder.Set(tile, "m_InitialTileData", s.Walls.Contains((x, y)) ? wall : s.Terrain.ContainsKey((x, y)) ? s.Terrain[(x, y)] : plain);
                    BoxCollider box = tile.gameObject.AddComponent<BoxCollider>();
                    box.size = new Vector3(1, 0.2f, 1);
                    GameObject grass = new GameObject("Grass", typeof(MeshRenderer));
                    grass.transform.SetParent(tile.transform, false);
                    tile.m_TileGrassMesh = grass.GetComponent<MeshRenderer>();
                }
            }
            b.Map = map;

            GameObject highlight = new GameObject("Highlight", typeof(Animator));
            highlight.AddComponent<HighlightController>();

            DisplayPathController path = SceneBuilder.Create<DisplayPathController>("DisplayPath");
            SceneBuilder.Set(path, "m_ArrowPrefab", SceneBuilder.Prefab<ArrowPathController>("Arrow"));
            SceneBuilder.Set(path, "m_CornerPrefab", SceneBuilder.Prefab<ArrowPathController>("Corner"));
            SceneBuilder.Set(path, "m_DirectionGuideLineHeadPrefab", SceneBuilder.Prefab<ArrowPathController>("Head"));

            // Spawns: the deploy block and the enemies.
            MapSpawnData spawn = ScriptableObject.CreateInstance<MapSpawnData>();
            spawn.m_Deploy = new DeploySpawnData { m_Position = new Vector2(s.DeployX, s.DeployY) };
            spawn.m_Enemies = s.Enemies.Select(EnemyData).ToArray();
            spawn.m_RetakeEnemies = s.Enemies.Select(EnemyData).ToArray();
            MapSpawnController spawner = SceneBuilder.Create<MapSpawnController>("MapSpawn");
            spawner.m_Asset = spawn;

            foreach (Enemy e in s.Enemies.Where(e => e.Unit.Kind == Kind.Tower))
            {
                TowerRendererID tower = SceneBuilder.Create<TowerRendererID>("TowerArt_" + e.X + "_" + e.Y);
                tower.transform.position = new Vector3(e.X, 0, e.Y);
                GameObject art = new GameObject("Art", typeof(MeshRenderer));
                art.transform.SetParent(tower.transform, false);
                b.TowerArt.Add(art.GetComponent<MeshRenderer>());
            }

            // Camera rig: controller > swivel > stick > main camera, looking down on the map.
            CameraController rig = SceneBuilder.Create<CameraController>("CameraRig");
            CameraEffectController effects = SceneBuilder.Add<CameraEffectController>(rig.gameObject);
            PinchZoom zoom = new PinchZoom { m_NearZoom = new Vector2(-20, 90), m_MiddleZoom = new Vector2(-20, 90), m_FarZoom = new Vector2(-20, 90) };
            SceneBuilder.Set(rig, "m_ZoomConfig", zoom);
            Transform swivel = new GameObject("Swivel").transform;
            swivel.SetParent(rig.transform, false);
            Transform stick = new GameObject("Stick").transform;
            stick.SetParent(swivel, false);
            GameObject camGo = new GameObject("Main Camera", typeof(Camera));
            camGo.tag = "MainCamera";
            camGo.transform.SetParent(stick, false);
            Camera cam = camGo.GetComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = 30;
            CameraPathContainer intro = SceneBuilder.Create<CameraPathContainer>("IntroPath");
            intro.m_InitialPath = s.Intro.Select(p =>
            {
                Transform t = new GameObject("Point_" + p.x + "_" + p.y).transform;
                t.SetParent(intro.transform, false);
                t.localPosition = new Vector3(p.x, 0, p.y);
                b.IntroPoints.Add(t);
                return t;
            }).ToArray();
            SceneBuilder.Set(effects, "m_Path", intro);
            b.Camera = rig;

            VFXController vfx = SceneBuilder.Create<VFXController>("VFX");
            Wire(vfx, 0, new Dictionary<Type, Component>());

            // UI: the combat UI panels and the HUD, their game components wired as the scene holds them.
            Dictionary<Type, Component> known = new Dictionary<Type, Component>();
            CombatController combat = (CombatController)SceneBuilder.Create(s.Controller, "CombatController", null);
            known[typeof(CombatController)] = combat;
            CombatUIController ui = SceneBuilder.Create<CombatUIController>("CombatUI");
            known[typeof(CombatUIController)] = ui;
            CombatHUDController hud = SceneBuilder.Create<CombatHUDController>("CombatHUD");
            known[typeof(CombatHUDController)] = hud;
            // The HUD's animator as its controller asset holds it: the menu slides in (input off)
            // and out (input back on when the slide-out ends); the turn banner's clip ends in the
            // slide-out, which is what gives the player input back at each later turn.
            Animator hudAnimator = hud.gameObject.AddComponent<Animator>();
            hudAnimator.AddStateBehaviour("MenuIn", ScriptableObject.CreateInstance<MenuInState>());
            hudAnimator.AddStateBehaviour("MenuOut", ScriptableObject.CreateInstance<MenuOutState>());
            hudAnimator.AddExitTransition("MenuOut", "Idle");
            hudAnimator.AddExitTransition("Turn", "MenuOut");
            // The HUD's arrows and feedback numbers: arrow prefabs for targets and empty autos.
            UIArrowController arrows = (UIArrowController)MakeUIObject(typeof(UIArrowController), "Arrows", hud.transform);
            Wire(arrows, 1, known);
            SceneBuilder.Set(Get<TargetArrowController>(arrows, "m_TargetArrowController"), "m_Prefab", SceneBuilder.Prefab<UITargetArrow>("TargetArrow"));
            SceneBuilder.Set(Get<CombatEmptyAutoArrowController>(arrows, "m_EmptyAutoArrowController"), "m_Prefab", SceneBuilder.Prefab<UIEmptyAutoArrow>("EmptyAutoArrow"));
            // Inspect panels show a unit only; the interaction panels carry the action buttons
            // (the pilot's button attacks the pilot).
            foreach (string panel in new[] { "m_InspectAllyInfoUI", "m_InspectEnemyInfoUI", "m_InteractAllyInfoUI" })
            {
                Component p = MakeUIObject(typeof(UnitInspectInfoUI), panel.Replace("m_", ""), ui.transform);
                SceneBuilder.Set(ui, panel, p);
                Wire(p, 1, known);
            }
            Component receiver = MakeUIObject(typeof(ReceiverInspectInfoUI), "InteractEnemyInfoUI", ui.transform);
            SceneBuilder.Set(ui, "m_InteractEnemyInfoUI", receiver);
            Wire(receiver, 1, known);
            Wire(ui, 0, known);
            foreach (var pair in ActionColors)
            {
                SceneBuilder.Set(ui, pair.Value.field, pair.Value.color);
            }
            foreach (string panel in new[] { "m_InspectAllyInfoUI", "m_InspectEnemyInfoUI" })
            {
                SceneBuilder.Set(Get<Component>(ui, panel), "m_BtnBaseAction", null);
                SceneBuilder.Set(Get<Component>(ui, panel), "m_BtnDetailAction", null);
            }
            foreach (UnitInspectInfoUI panel in ui.GetComponentsInChildren<UnitInspectInfoUI>(true))
            {
                ButtonActionInfoComponent pilotButton = Get<ButtonActionInfoComponent>(panel, "m_BtnDetailAction");
                if (pilotButton != null)
                {
                    pilotButton.m_ButtonActionType = ButtonActionType.OnlyAttackAction;
                }
            }
            SceneBuilder.Create<BackgroundActionInfoComponent>("BackgroundAction", ui.transform);
            Wire(hud, 0, known);
            // The turn buttons call the HUD as the scene's onClick entries do.
            UITurnControl turn = hud.TurnControl;
            SceneBuilder.Set(hud, "m_ButtonFastenTurn", turn.m_FastenTurn);
            hud.m_EndTurnButton = turn.m_EndTurn;
            turn.m_EndTurn.onClick.AddListener(hud.BtEndTurn);
            turn.m_FastenTurn.onClick.AddListener(hud.BtFastenTurn);
            turn.m_ButtonNextUnit.onClick.AddListener(hud.BtnSelectNextUnit);
            // The banners wait hidden until the battle and the turns show them.
            hud.m_BattleStart.gameObject.SetActive(false);
            hud.m_TurnStart.SetActive(false);
            b.UI = ui;
            b.Hud = hud;
            b.Combat = combat;

            if (s.Configure != null)
            {
                s.Configure();
            }
        }

        private static EnemySpawnData EnemyData(Enemy e)
        {
            EnemySpawnData d = new EnemySpawnData();
            d.m_Position = new Vector2(e.X, e.Y);
            d.Team = e.Unit.Team;
            d.m_Level = e.Unit.Level;
            d.m_Target = e.Target;
            d.m_SelectRandomTeamToRetake = e.RandomRetakeTeam;
            if (e.Unit.Kind == Kind.Auto)
            {
                d.AutoType = e.Unit.Role;
                d.Role = e.Pilot != null ? e.Pilot.Role : "Auto";
            }
            else
            {
                d.AutoType = "None";
                d.Role = e.Unit.Role;
            }
            return d;
        }

        /// <summary>
        /// Fills a component's empty serialized references to the game's own components, as the
        /// scene file holds them: an object already in the scene of that type, or a new child with
        /// a component of that type (the first concrete one for an abstract type), itself wired.
        /// </summary>
        public static void Wire(Component c, int depth, Dictionary<Type, Component> known)
        {
            if (depth > 4)
            {
                return;
            }
            for (Type t = c.GetType(); t != null && t.Assembly == typeof(GameManager).Assembly; t = t.BaseType)
            {
                foreach (var f in t.GetFields(Flags))
                {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (!serialized || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    Type ft = f.FieldType;
                    if (ft.IsArray && ft.GetArrayRank() == 1 && typeof(Component).IsAssignableFrom(ft.GetElementType())
                        && ft.GetElementType().Assembly == typeof(GameManager).Assembly && !ft.GetElementType().IsAbstract
                        && (f.GetValue(c) == null || ((Array)f.GetValue(c)).Length == 0) && !f.Name.EndsWith("Prefab"))
                    {
                        // A list of the scene's parts (buttons, effects): five of them.
                        Array parts = Array.CreateInstance(ft.GetElementType(), ARRAY_PARTS);
                        for (int i = 0; i < ARRAY_PARTS; i++)
                        {
                            Component part = MakeUIObject(ft.GetElementType(), f.Name.Replace("m_", "") + i, c.transform);
                            parts.SetValue(part, i);
                            Finish(part, depth + 1, known);
                        }
                        f.SetValue(c, parts);
                        continue;
                    }
                    // Prefab fields are assets, not scene objects: the caller sets them.
                    if (ft.IsArray || !typeof(Component).IsAssignableFrom(ft) || ft.Assembly != typeof(GameManager).Assembly || f.Name.EndsWith("Prefab"))
                    {
                        continue;
                    }
                    if ((f.GetValue(c) as UnityEngine.Object) != null)
                    {
                        continue;
                    }
                    Component existing = known.Where(k => ft.IsAssignableFrom(k.Key)).Select(k => k.Value).FirstOrDefault();
                    if (existing != null)
                    {
                        f.SetValue(c, existing);
                        continue;
                    }
                    Type make = ft.IsAbstract ? ft.Assembly.GetTypes().FirstOrDefault(x => ft.IsAssignableFrom(x) && !x.IsAbstract) : ft;
                    if (make == null || typeof(GameStateController).IsAssignableFrom(make) || typeof(UnitController).IsAssignableFrom(make) || typeof(TileController).IsAssignableFrom(make))
                    {
                        continue;
                    }
                    Component child = MakeUIObject(make, f.Name.Replace("m_", ""), c.transform);
                    f.SetValue(c, child);
                    Finish(child, depth + 1, known);
                }
            }
        }

        #endregion
    }
}
