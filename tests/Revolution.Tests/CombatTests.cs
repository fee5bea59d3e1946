using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using I2.Loc;
using Revolution.Game;
using Revolution.Game.GameActions;
using Revolution.Game.GameTalents;
using Revolution.Game.Map;
using Revolution.Game.Mission;
using Revolution.Game.UI;
using Revolution.Game.Unit;
using Revolution.Host;
using Revolution.UI.GameCombat;
using UnityEngine;
using Xunit;
using static Revolution.Tests.CombatScene;
using Object = UnityEngine.Object;

namespace Revolution.Tests
{
    public class CombatTests : EngineTest
    {
        public override void Dispose()
        {
            // The retake rules asset is cached by the game in a static; the next test loads its own.
            typeof(RetakeSpawnRules).GetField("m_Instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            base.Dispose();
        }

        private static Setup TwoAgainstOne()
        {
            Setup setup = new Setup();
            setup.Squad[0] = Soldier();
            setup.Squad[4] = Medic();
            setup.Enemies.Add(new Enemy(Soldier("Republic"), 6, 6));
            return setup;
        }

        private static void NoErrors() => Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));

        private static InteractionData Interaction(Battle b) => Get<InteractionData>(b.Combat, "m_InteractionData");

        private static bool Panel(Battle b, string field) => Get<Component>(b.UI, field).gameObject.activeSelf;

        private static void Wait(Battle b, UnitController unit)
        {
            b.Tap(unit);
            b.Frames(4);
            b.Tap(unit);
            b.Frames(4);
            Assert.True(b.Press(typeof(WaitAction)));
        }

        [Fact]
        public void BattleSetupPlacesBothSidesAndOpensWithTheIntroAndBanner()
        {
            Setup setup = TwoAgainstOne();
            setup.Enemies.Add(Enemy.Tower(5, 1));
            setup.Intro.Add((2, 6));
            setup.RunToPlayerTurn = false;
            LocalizationManager.AddLanguage("English");
            LocalizationManager.AddTerm("goal_destroy", "Destroy the targets", "Destroy the targets", "Destroy the targets");
            Battle b = Start(setup);

            // The grid, the squad on the 3x3 deploy block rows down from (1,3), the spawned enemies.
            Assert.Equal(8, b.Map.m_Map.GetLength(0));
            Assert.Same(b.Squad(0), b.UnitAt(1, 3));
            Assert.Same(b.Squad(4), b.UnitAt(2, 2));
            UnitController enemy = b.UnitAt(6, 6);
            Assert.Equal(Alignment.ENEMY, Get<Alignment>(enemy.m_UnitInfo, "m_Alignment"));
            Assert.Equal(Alignment.ALLY, Get<Alignment>(b.Squad(0).m_UnitInfo, "m_Alignment"));
            Assert.Equal(2, b.Enemies.Count);
            // The tower takes the map's tower art as its renderer; the goal counts the target.
            TowerController tower = (TowerController)b.UnitAt(5, 1);
            Assert.Same(b.TowerArt[0], Get<Renderer>(tower, "m_MainRenderer"));
            Assert.IsType<DestroyRule>(Get<GoalRule>(Get<GoalController>(b.Combat, "m_GoalController"), "m_MainGoalRule"));
            Assert.False(Get<GoalController>(b.Combat, "m_GoalController").Won());

            // The banner shows the mission, the intro camera glides to its last point, the music is the act's.
            CombatStartUI banner = b.Hud.m_BattleStart;
            Assert.True(b.Until(() => banner.gameObject.activeSelf, 600));
            Assert.Equal("Destroy the targets", banner.m_MissionGoalTitle.text);
            Assert.Equal("Combat", MasterAudio.CurrentPlaylist);
            Assert.Equal("act_1", MasterAudio.CurrentClip);
            Assert.True(b.Until(() => b.PlayerTurnOpen, 900));
            Assert.False(banner.gameObject.activeSelf);
            Assert.Equal(new Vector3(2, 0, 6), b.Camera.transform.GetChild(0).localPosition);
            NoErrors();
        }

        [Fact]
        public void ARetakeSpawnsWhatItsRuleGivesForThePlayersCpAndSkipsTheIntro()
        {
            Setup setup = new Setup();
            setup.Squad[0] = Soldier();
            setup.Retake = true;
            setup.Enemies.Add(new Enemy(Soldier("Republic"), 6, 6));
            setup.ExtraData.Add(Medic("Republic"));
            RetakeSpawnRules rules = ScriptableObject.CreateInstance<RetakeSpawnRules>();
            SpawnRule low = new SpawnRule { m_MinCP = 0, m_MaxCP = 100, m_UnitConfig = new[] { new EnemySpawnData { Role = "Medic", AutoType = "None", m_Level = 2 } } };
            SpawnRule high = new SpawnRule { m_MinCP = 101, m_MaxCP = 200, m_UnitConfig = new[] { new EnemySpawnData { Role = "Soldier", AutoType = "None", m_Level = 3 } } };
            SceneBuilder.Set(rules, "m_Rules", new[] { low, high });
            setup.RetakeRules = rules;
            setup.Intro.Add((2, 6));
            setup.RunToPlayerTurn = false;
            Battle b = Start(setup);

            // A first retake at 150 CP takes the rule one step below the CP's own: a level 2 medic.
            UnitController enemy = b.UnitAt(6, 6);
            Assert.Equal("Republic/Medic", Get<UnitData>(enemy, "m_UnitData").name);
            Assert.Equal(2, enemy.m_UnitInfo.m_CurrentLevel);
            // No intro glide and no statue: the camera stays at its start, the banner comes at once.
            b.Seconds(1.5f);
            Assert.True(b.Hud.m_BattleStart.gameObject.activeSelf);
            Assert.True(Get<GameObject>(b.Combat, "m_OsoStatue") == null);
            Assert.Equal(new Vector3(4, 0, 4), b.Camera.transform.GetChild(0).localPosition);
            Assert.True(b.Until(() => b.PlayerTurnOpen, 600));
            NoErrors();
        }

        [Fact]
        public void TappingUnitsAndTilesShowsRangesPanelsTerrainAndThePath()
        {
            Setup setup = TwoAgainstOne();
            setup.Enemies[0].X = 5;
            setup.Enemies[0].Y = 3;
            Battle b = Start(setup);
            UnitController soldier = b.Squad(0);
            UnitController enemy = b.UnitAt(5, 3);

            // An own unit: its move tiles (move 3), the reach around them (reach 1) with the enemy to attack.
            b.Tap(soldier);
            b.Frames(4);
            Assert.Same(soldier, Get<UnitController>(Interaction(b), "m_Performer"));
            Assert.Equal(DisplayType.Selected, b.Shown(b.Tile(1, 3)));
            Assert.Equal(DisplayType.Move, b.Shown(b.Tile(1, 4)));
            Assert.Equal(DisplayType.Move, b.Shown(b.Tile(4, 3)));
            Assert.Equal(typeof(MoveAction), b.Tile(4, 3).m_CurrentAction);
            Assert.Equal(DisplayType.Reach, b.Shown(b.Tile(1, 7)));
            Assert.Equal(DisplayType.Enemy, b.Shown(b.Tile(5, 3)));
            Assert.Equal(typeof(AttackAction), b.Tile(5, 3).m_CurrentAction);
            Assert.Equal(DisplayType.NotSelected, b.Shown(b.Tile(6, 6)));
            Assert.Null(b.Tile(6, 6).m_CurrentAction);
            Assert.True(Panel(b, "m_InspectAllyInfoUI"));

            // A move tile: the path to it is found and drawn, and its move button offered.
            b.Tap(b.Tile(3, 4));
            b.Frames(2);
            InteractionData data = Interaction(b);
            Assert.Same(b.Tile(3, 4), Get<List<TileController>>(data, "m_CurrentPath").Last());
            Assert.Equal(3, Get<List<TileController>>(data, "m_CurrentPath").Count);
            Assert.NotEmpty(Object.FindObjectsOfType<ArrowPathController>());
            Assert.True(Panel(b, "m_TerrainInfoUI"));

            // The harmless mistake: a tile out of reach only drops the selection.
            b.Tap(b.Tile(7, 7));
            b.Frames(4);
            Assert.Null(Get<UnitController>(Interaction(b), "m_Performer"));
            Assert.Same(soldier, b.UnitAt(1, 3));
            Assert.Equal(DisplayType.NotSelected, b.Shown(b.Tile(1, 4)));
            Assert.Empty(Object.FindObjectsOfType<ArrowPathController>());

            // An enemy: its range in the enemy's colours and its panel.
            b.Tap(enemy);
            b.Frames(4);
            Assert.Equal(DisplayType.EnemyMove, b.Shown(b.Tile(5, 5)));
            Assert.Equal(DisplayType.Enemy, b.Shown(b.Tile(2, 2)));
            Assert.Equal(DisplayType.NotSelected, b.Shown(b.Tile(1, 1)));
            Assert.True(Panel(b, "m_InspectEnemyInfoUI"));

            // A plain tile: its terrain (move cost 1 shows as 1).
            b.Tap(b.Tile(6, 0));
            b.Frames(4);
            TerrainInfoUI terrain = Get<TerrainInfoUI>(b.UI, "m_TerrainInfoUI");
            Assert.True(terrain.gameObject.activeSelf);
            Assert.Equal("1", terrain.m_UnitMoviment.text);
            Assert.Equal(DisplayType.Selected, b.Shown(b.Tile(6, 0)));
            NoErrors();
        }

        [Fact]
        public void AMoveWalksThePathTileByTileAndEndsWithTheTilesModifiers()
        {
            Setup setup = TwoAgainstOne();
            TileData hill = ScriptableObject.CreateInstance<TileData>();
            hill.m_MoveCost = 1;
            hill.m_ModifierSet = new StatusSet(0, 2, 0, 0, 0, 0, 0);
            setup.Terrain[(3, 4)] = hill;
            setup.Squad[0].BaseTalent = Talent<BonusTalent>("sharp", 1);
            setup.Squad[0].BaseTalent.m_Modifiers = new StatusSet(1, 0, 0, 0, 0, 0, 0);
            Battle b = Start(setup);
            UnitController soldier = b.Squad(0);
            Assert.Equal(6, soldier.m_UnitInfo.CurrentStatus.m_Attack);

            b.Tap(soldier);
            b.Frames(4);
            b.Tap(b.Tile(3, 4));
            b.Frames(2);
            Assert.True(b.Press(typeof(MoveAction)));

            // The walk goes through the path's tiles (0.4 s each) and ends on the tapped tile.
            b.Seconds(0.5f);
            Assert.NotSame(soldier, b.UnitAt(1, 3));
            Assert.NotEqual(new Vector3(3, -0.3f, 4), soldier.transform.position);
            Assert.True(b.Until(() => b.PlayerTurnOpen, 300));
            Assert.Same(soldier, b.UnitAt(3, 4));
            Assert.Same(b.Tile(3, 4), Get<TileController>(soldier, "m_Tile"));
            Assert.Equal(3f, soldier.transform.position.x, 3);
            Assert.Equal(4f, soldier.transform.position.z, 3);
            Assert.Null(b.UnitAt(1, 3));
            // The hill's defence and the talent's attack are on the unit; its free action is spent.
            Assert.Equal(2, soldier.m_UnitInfo.CurrentStatus.m_Defense);
            Assert.Equal(6, soldier.m_UnitInfo.CurrentStatus.m_Attack);
            Assert.False(Get<bool>(soldier, "CanPerformActionWithNoCost"));
            Assert.True(Get<bool>(soldier, "CanPerformActionWithCost"));
            // It stays selected, offering its reach with wait and cancel.
            b.Frames(4);
            Assert.Equal(DisplayType.Reach, b.Shown(b.Tile(3, 5)));
            Assert.Equal(new[] { typeof(CancelAction), typeof(WaitAction) }, Get<List<Type>>(Interaction(b), "m_Actions"));
            NoErrors();
        }

        [Fact]
        public void RangesAndLeadersPassAHoleInTheMapAndABuffStaysWhileTheOccupantsSideGivesIt()
        {
            // No tile at (3,4); a leader of each side (defence +2 around it) next to the enemy at (4,3).
            LiderTalent lider = Talent<LiderTalent>("lider", 1);
            lider.m_Modifiers = new StatusSet(0, 2, 0, 0, 0, 0, 0);
            TileData hill = ScriptableObject.CreateInstance<TileData>();
            hill.m_MoveCost = 1;
            hill.m_ModifierSet = new StatusSet(0, 1, 0, 0, 0, 0, 0);
            Setup setup = TwoAgainstOne();
            setup.Squad[1] = Soldier();
            setup.Terrain[(2, 3)] = hill;
            setup.Squad[2] = Soldier().With(u => { u.Role = "Rebel"; u.BaseTalent = lider; });
            setup.Enemies[0].X = 4;
            setup.Enemies[0].Y = 3;
            setup.Enemies.Add(new Enemy(Soldier("Republic").With(u => { u.Role = "Rebel"; u.BaseTalent = lider; }), 4, 4));
            setup.Configure = () => GameObject.Find("Tile_3_4").SetActive(false);
            Battle b = Start(setup);
            UnitController ally = b.UnitAt(2, 3), enemy = b.UnitAt(4, 3);
            Assert.Null(b.Tile(3, 4));
            Assert.Equal(3, ally.m_UnitInfo.CurrentStatus.m_Defense);
            Assert.Equal(2, enemy.m_UnitInfo.CurrentStatus.m_Defense);

            // The soldier's range (move 3) goes round the hole and along the map's left edge.
            b.Tap(b.Squad(0));
            b.Frames(4);
            Assert.Equal(DisplayType.Move, b.Shown(b.Tile(2, 5)));
            Assert.Equal(DisplayType.Move, b.Shown(b.Tile(0, 5)));
            b.Tap(b.Tile(7, 7));
            b.Frames(4);

            // The ally leader walks off: its side's buff leaves, the hill and the enemy leader's buff stay.
            b.Tap(b.Squad(2));
            b.Frames(4);
            b.Tap(b.Tile(3, 0));
            b.Frames(2);
            Assert.True(b.Press(typeof(MoveAction)));
            Assert.True(b.Until(() => b.PlayerTurnOpen && b.UnitAt(3, 0) != null, 300));
            Assert.Equal(1, ally.m_UnitInfo.CurrentStatus.m_Defense);
            Assert.Equal(2, enemy.m_UnitInfo.CurrentStatus.m_Defense);
            NoErrors();
        }

        [Fact]
        public void AnAttackHurtsTheReceiverWhoCountersAndAKillFreesTheTileAndLevelsTheKillerUp()
        {
            Setup setup = new Setup();
            setup.Squad[2] = Soldier();                              // (3,3): attack 5, HP 10
            setup.Squad[1] = Soldier("Heroe").With(u => u.Xp = 340); // (2,3)
            setup.Squad[4] = Medic();
            setup.Enemies.Add(new Enemy(Soldier("Republic"), 4, 3));                              // HP 10, reach 1
            setup.Enemies.Add(new Enemy(Soldier("Mercenaries").With(u => u.Stats.m_Hp = 3), 2, 4)); // HP 3
            Battle b = Start(setup);
            UnitController a = b.Squad(2), killer = b.Squad(1), enemy = b.UnitAt(4, 3), weak = b.UnitAt(2, 4);

            // A full-HP attacker hits 25% harder: 6 damage; the receiver (4/10 HP) counters for 5.
            b.Tap(a);
            b.Frames(4);
            b.Tap(enemy);
            b.Frames(2);
            Assert.True(b.Press(typeof(AttackAction)));
            Assert.False(b.PlayerTurnOpen);
            Assert.True(b.Until(() => b.PlayerTurnOpen, 600));
            NoErrors();
            Assert.Equal(4, enemy.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent);
            Assert.Equal(5, a.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent);
            // XP: (CP 10 + 5 per level) / max HP 10 per point of damage = 9.
            Assert.Equal(9, a.m_UnitInfo.m_CurrentXp);
            Assert.False(Get<bool>(a, "CanPerformAnyAction"));

            // 6 damage on 3 HP: capped, the receiver dies, no counter; the tile and the team's lists let it go.
            b.Tap(killer);
            b.Frames(4);
            b.Tap(weak);
            b.Frames(2);
            Assert.True(b.Press(typeof(AttackAction)));
            Assert.True(b.Until(() => b.PlayerTurnOpen, 600));
            Assert.Equal(0, weak.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent);
            Assert.Null(b.UnitAt(2, 4));
            Assert.DoesNotContain(weak, b.Enemies);
            Assert.Equal(1, Get<int>(b.Combat.EnemyTeam, "DeadUnits"));
            // XP: 15/3 per damage point * 3 + 5 for the kill = 20; 340 + 20 passes 350: level 2 with 10 left.
            Assert.Equal(2, killer.m_UnitInfo.m_CurrentLevel);
            Assert.Equal(10, killer.m_UnitInfo.m_CurrentXp);
            Assert.Equal(12, killer.m_UnitInfo.m_CurrentAttributeSet.m_HpMax);
            Assert.Equal(12, killer.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent);
            Assert.True(b.Until(() => !weak.gameObject.activeSelf, 300));
            NoErrors();
        }

        [Fact]
        public void TurnsCycleUnitsHandOverWithTheBannerSpeedUpAndPassWhenNoUnitIsLeft()
        {
            Battle b = Start(TwoAgainstOne());
            UITurnControl turn = b.Hud.TurnControl;
            UnitController soldier = b.Squad(0), medic = b.Squad(4);

            // Next unit: the units that can act in turn, the camera following, the range shown.
            b.Click(turn.m_ButtonNextUnit);
            b.Frames(4);
            Assert.Same(soldier, Get<UnitController>(Interaction(b), "m_Performer"));
            Assert.Equal(DisplayType.Move, b.Shown(b.Tile(1, 4)));
            b.Click(turn.m_ButtonNextUnit);
            b.Seconds(1.2f);
            Assert.Same(medic, Get<UnitController>(Interaction(b), "m_Performer"));
            Assert.Equal(new Vector3(2, 0, 2), b.Camera.transform.GetChild(0).localPosition);

            // End turn: the enemy's banner and buttons; fasten speeds the enemy's turn up.
            b.Click(turn.m_EndTurn);
            Assert.Same(b.Combat.EnemyTeam, b.Combat.CurrentTeam);
            Assert.Equal("Combat/turn_banner_enemy", turn.m_TurnTitle.Term);
            Assert.False(turn.m_EndTurn.gameObject.activeSelf);
            Assert.True(turn.m_FastenTurn.gameObject.activeSelf);
            Assert.True(b.Until(() => b.Hud.m_TurnStart.activeSelf, 120));
            Assert.Equal("Combat/turn_banner_enemy", b.Hud.m_TurnStartTitle.Term);
            b.Click(turn.m_FastenTurn);
            Assert.Equal(4f, Time.timeScale);
            Assert.False(turn.m_FastenTurn.interactable);

            // The enemy (no decisions) waits, its team is done, and the turn comes back at normal speed.
            Assert.True(b.Until(() => b.PlayerTurnOpen, 900));
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("Combat/turn_banner_player", turn.m_TurnTitle.Term);
            Assert.True(turn.m_EndTurn.gameObject.activeSelf);
            Assert.True(Get<bool>(soldier, "CanPerformActionWithNoCost"));

            // Once every unit has waited, no unit is left to act and the turn passes by itself.
            Wait(b, soldier);
            Assert.True(b.Until(() => b.PlayerTurnOpen, 300));
            Assert.Same(b.Combat.PlayerTeam, b.Combat.CurrentTeam);
            Wait(b, medic);
            Assert.True(b.Until(() => b.Combat.CurrentTeam == b.Combat.EnemyTeam, 300));
            Assert.True(b.Until(() => b.PlayerTurnOpen, 900));
            NoErrors();
        }

        [Fact]
        public void AMedicHealsAndAnEngineerRepairsUpToFullHealthForXp()
        {
            Setup setup = new Setup();
            setup.Squad[3] = Soldier();                                // (1,2)
            setup.Squad[4] = Medic();                                  // (2,2)
            setup.Squad[5] = Engineer();                               // (3,2)
            setup.Squad[2] = Auto().With(u => u.Crew = Pilot());       // (3,3), HP 20
            setup.Enemies.Add(new Enemy(Soldier("Republic"), 6, 6));
            Battle b = Start(setup);
            UnitController soldier = b.Squad(3), medic = b.Squad(4), engineer = b.Squad(5), auto = b.UnitAt(3, 3);
            Assert.True(auto.IsOccupied);
            soldier.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent = 7;
            auto.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent = 17;

            // A heal is 50-70% of max HP (5-7 of 10) but never more than is missing: 3, up to 10.
            b.Tap(medic);
            b.Frames(4);
            Assert.Equal(DisplayType.Heal, b.Shown(b.Tile(1, 2)));
            b.Tap(soldier);
            b.Frames(2);
            Assert.True(b.Press(typeof(HealAction)));
            Assert.True(b.Until(() => b.PlayerTurnOpen, 600));
            Assert.Equal(10, soldier.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent);
            // XP: CP 10 / max HP 10 per point healed, no bonus under half the max: 3.
            Assert.Equal(3, medic.m_UnitInfo.m_CurrentXp);

            // A repair follows the same rule on an auto: 3 of 20, to full; XP round(10/20 * 3) = 2.
            b.Tap(engineer);
            b.Frames(4);
            Assert.Equal(DisplayType.Repair, b.Shown(b.Tile(3, 3)));
            b.Tap(auto);
            b.Frames(2);
            Assert.True(b.Press(typeof(RepairAction)));
            Assert.True(b.Until(() => b.PlayerTurnOpen, 600));
            Assert.Equal(20, auto.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent);
            Assert.Equal(2, engineer.m_UnitInfo.m_CurrentXp);
            NoErrors();
        }

        [Fact]
        public void APilotBoardsAnEmptyAutoWhichJoinsItsSideAndEjectingLeavesTheAutoEmpty()
        {
            Setup setup = new Setup();
            setup.Squad[2] = Pilot();                                  // (3,3)
            setup.Enemies.Add(Enemy.EmptyAuto(4, 3));                  // a Republic auto, nobody in it
            setup.Enemies.Add(new Enemy(Soldier("Republic"), 7, 7));
            setup.ExtraData.Add(Auto("Sovereigns"));                   // the auto as the pilot's side has it
            Battle b = Start(setup);
            UnitController pilot = b.Squad(2);
            AutoController empty = (AutoController)b.UnitAt(4, 3);
            Assert.False(empty.IsOccupied);

            // Boarding: the auto is taken over by the pilot's side (a Sovereigns auto in its place).
            b.Tap(pilot);
            b.Frames(4);
            Assert.Equal(DisplayType.JoinAuto, b.Shown(b.Tile(4, 3)));
            b.Tap(empty);
            b.Frames(2);
            Assert.True(b.Press(typeof(JoinInAction)));
            b.Frames(2);
            AutoController auto = (AutoController)b.UnitAt(4, 3);
            Assert.NotSame(empty, auto);
            Assert.True(auto.IsOccupied);
            Assert.Same(pilot, Get<UnitController>(auto, "m_Pilot"));
            Assert.Equal(Alignment.ALLY, Get<Alignment>(auto.m_UnitInfo, "m_Alignment"));
            Assert.Equal("Sovereigns/AutoTapir", Get<UnitData>(auto, "m_UnitData").name);
            Assert.False(pilot.gameObject.activeSelf);
            Assert.Contains(auto, b.Combat.PlayerTeam.AllUnitsAlive);
            Assert.DoesNotContain(auto, b.Enemies);

            // Its pilot was the last to act: the turn passes, and comes back with the auto ready.
            Assert.True(b.Until(() => b.Combat.CurrentTeam == b.Combat.EnemyTeam, 300));
            Assert.True(b.Until(() => b.PlayerTurnOpen, 900));
            Assert.True(Get<bool>(auto, "CanPerformAnyAction"));

            // Eject: a second tap offers the tiles around; the pilot steps out onto the chosen one.
            b.Tap(auto);
            b.Frames(4);
            b.Tap(auto);
            b.Frames(4);
            Assert.Equal(DisplayType.Eject, b.Shown(b.Tile(5, 3)));
            b.Tap(b.Tile(5, 3));
            b.Frames(2);
            Assert.True(b.Press(typeof(EjectAction)));
            b.Frames(2);
            Assert.Same(pilot, b.UnitAt(5, 3));
            Assert.True(pilot.gameObject.activeSelf);
            Assert.Same(auto, b.UnitAt(4, 3));
            Assert.False(auto.IsOccupied);
            Assert.Equal(Alignment.NONE, Get<Alignment>(auto.m_UnitInfo, "m_Alignment"));
            Assert.DoesNotContain(auto, b.Combat.PlayerTeam.AllUnitsAlive);
            Assert.Contains(pilot, b.Combat.PlayerTeam.AllUnitsAlive);
            NoErrors();
        }

        [Fact]
        public void CancelPutsAMovedUnitBackWithItsActionsAndWaitEndsThem()
        {
            Battle b = Start(TwoAgainstOne());
            UnitController soldier = b.Squad(0);
            b.Tap(soldier);
            b.Frames(4);
            b.Tap(b.Tile(3, 4));
            b.Frames(2);
            Assert.True(b.Press(typeof(MoveAction)));
            Assert.True(b.Until(() => b.PlayerTurnOpen, 300));
            Assert.Same(soldier, b.UnitAt(3, 4));

            // Cancel: back on its first tile, the move given back.
            b.Frames(4);
            Assert.True(b.Press(typeof(CancelAction)));
            Assert.True(b.Until(() => b.PlayerTurnOpen, 300));
            Assert.Same(soldier, b.UnitAt(1, 3));
            Assert.Null(b.UnitAt(3, 4));
            Assert.Equal(new Vector3(1, 0, 3), new Vector3(soldier.transform.position.x, 0, soldier.transform.position.z));
            Assert.True(Get<bool>(soldier, "CanPerformActionWithNoCost"));

            // Wait: no action left, tired, out of the units that can act; the turn goes on for the others.
            Wait(b, soldier);
            Assert.True(b.Until(() => b.PlayerTurnOpen, 300));
            Assert.False(Get<bool>(soldier, "CanPerformAnyAction"));
            Assert.IsType<TiredState>(Get<UnitStateController>(soldier, "m_StateController").GetCurrentState());
            Assert.DoesNotContain(soldier, Get<List<UnitController>>(b.Combat.PlayerTeam, "m_ActiveUnits"));
            Assert.Same(b.Combat.PlayerTeam, b.Combat.CurrentTeam);
            NoErrors();
        }

        [Fact]
        public void DamageRulesCriticalsPilotHitsAndWhoCounters()
        {
            Setup setup = new Setup();
            setup.Squad[2] = Soldier().With(u => u.Stats.m_Luck = 100);   // (3,3): a critical every time
            setup.Squad[0] = Soldier("Heroe");                             // (1,3)
            setup.Enemies.Add(new Enemy(Auto("Republic").With(u => u.Stats.m_Luck = 100), 4, 3) { Pilot = Pilot("Republic") });
            setup.Enemies.Add(Enemy.Tower(1, 4));
            setup.Enemies.Add(new Enemy(Soldier("Republic"), 7, 7));
            Battle b = Start(setup);
            UnitController lucky = b.Squad(2), other = b.Squad(0);
            AutoController auto = (AutoController)b.UnitAt(4, 3);
            UnitController pilot = Get<UnitController>(auto, "m_Pilot");
            Assert.Equal(10, pilot.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent);

            // The pilot's button aims at the pilot: 5 attack +25% at full HP = 6, less the auto's
            // defence 1 = 5, critical x1.5 rounded up = 8 on the pilot, the auto untouched. The auto
            // counters (6) and a counter never crits.
            b.Tap(lucky);
            b.Frames(4);
            b.Tap(auto);
            b.Frames(2);
            Assert.True(b.Press(typeof(AttackAction), pilotButton: true));
            Assert.True(b.Until(() => b.PlayerTurnOpen, 600));
            Assert.Equal(2, pilot.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent);
            Assert.Equal(20, auto.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent);
            Assert.Equal(4, lucky.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent);

            // A tower takes the hit and never counters.
            TowerController tower = (TowerController)b.UnitAt(1, 4);
            b.Tap(other);
            b.Frames(4);
            b.Tap(tower);
            b.Frames(2);
            Assert.True(b.Press(typeof(AttackAction)));
            Assert.True(b.Until(() => b.PlayerTurnOpen || b.Combat.CurrentTeam == b.Combat.EnemyTeam, 600));
            Assert.Equal(4, tower.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent);
            Assert.Equal(10, other.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent);
            NoErrors();
        }
    }
}
