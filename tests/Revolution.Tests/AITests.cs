using System.Collections.Generic;
using System.Linq;
using Revolution.Game.AI;
using Revolution.Game.Data.Mission;
using Revolution.Game.Map;
using Revolution.Game.Unit;
using Revolution.Host;
using UnityEngine;
using Xunit;

namespace Revolution.Tests
{
    public class AITests : EngineTest
    {
        /// <summary>A consideration asset whose curve passes its score through (1 stays 1), or maps every score to 0.</summary>
        internal static T Consider<T>(bool veto = false) where T : Consideration
        {
            T consideration = ScriptableObject.CreateInstance<T>();
            consideration.name = typeof(T).Name;
            consideration.m_Curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, veto ? 0 : 1));
            return consideration;
        }

        /// <summary>A decision asset of the given weight scored by its chain of considerations.</summary>
        internal static T Decide<T>(string name, float weight, params Consideration[] chain) where T : DecisionMaker
        {
            T decision = ScriptableObject.CreateInstance<T>();
            decision.name = name;
            ConsiderationController controller = ScriptableObject.CreateInstance<ConsiderationController>();
            controller.m_Considerations = chain;
            SceneBuilder.Set(decision, "m_Weight", weight);
            SceneBuilder.Set(decision, "m_ConsiderationController", controller);
            return decision;
        }

        /// <summary>An attack decision on any enemy in reach.</summary>
        internal static DecisionMaker[] Attacker()
        {
            return new DecisionMaker[] { Decide<AttackDecision>("attack", 1, Consider<IsEnemy>(), Consider<IsInRange>()) };
        }

        internal static int Hp(UnitController unit)
        {
            return unit.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent;
        }

        /// <summary>
        /// The player passes the turn (the turn control's end-turn button); the enemy plays, its team
        /// finishes and the player's turn opens again.
        /// </summary>
        internal static void EnemyTurn(CombatScene.Battle b)
        {
            b.Click(b.Hud.TurnControl.m_EndTurn);
            Assert.Same(b.Combat.EnemyTeam, b.Combat.CurrentTeam);
            Assert.True(b.Until(() => b.PlayerTurnOpen, 3000));
        }

        [Fact]
        public void OnTheEnemyTurnAUnitWithAnAttackDecisionHitsThePlayerUnitInReachAndTheTurnComesBack()
        {
            var setup = new CombatScene.Setup();
            setup.Squad[4] = CombatScene.Soldier();
            setup.Enemies.Add(new CombatScene.Enemy(CombatScene.Soldier("Republic").With(u => u.Decisions = new DecisionMaker[]
            {
                Decide<AttackDecision>("attack", 1, Consider<IsEnemy>(), Consider<IsInRange>())
            }), 3, 2));
            CombatScene.Battle b = CombatScene.Start(setup);
            UnitController soldier = b.Squad(4);
            UnitController enemy = b.UnitAt(3, 2);
            int hp = Hp(soldier);

            EnemyTurn(b);

            MissionEndTests.NoExceptions();
            // Attack 5, +25% at full health, against defence 0.
            Assert.Equal(hp - 6, Hp(soldier));
            Assert.Same(enemy, b.UnitAt(3, 2));
            Assert.Same(b.Combat.PlayerTeam, b.Combat.CurrentTeam);
        }

        [Fact]
        public void AVetoRemovesADecisionTheHighestScoreWinsAndAUnitWithNothingToDoWaits()
        {
            // The decisions every enemy soldier weighs: the heaviest is vetoed by a consideration
            // scoring 0; of the two others, both possible, the heavier wins.
            AttackDecision vetoed = Decide<AttackDecision>("vetoed", 5, Consider<IsEnemy>(veto: true));
            AttackDecision light = Decide<AttackDecision>("light", 1, Consider<IsEnemy>(), Consider<IsInRange>());
            AttackDecision heavy = Decide<AttackDecision>("heavy", 2, Consider<IsEnemy>(), Consider<IsInRange>());
            var setup = new CombatScene.Setup();
            setup.Squad[4] = CombatScene.Soldier();
            setup.Enemies.Add(new CombatScene.Enemy(CombatScene.Soldier("Republic").With(u => u.Decisions = new DecisionMaker[] { vetoed, light, heavy }), 3, 2));
            // The second enemy has no player unit in reach: no decision is left, so it waits.
            setup.Enemies.Add(new CombatScene.Enemy(CombatScene.Soldier("Republic"), 6, 6));
            CombatScene.Battle b = CombatScene.Start(setup);
            UnitController near = b.UnitAt(3, 2);
            UnitController far = b.UnitAt(6, 6);
            TileController[] unitTiles = new[] { b.Tile(2, 2), b.Tile(3, 2), b.Tile(6, 6) };

            Assert.Same(heavy, near.GetComponent<Intelligence>().GetHigestDecision(unitTiles, false));
            Assert.Same(b.Tile(2, 2), heavy.Target);
            Assert.Equal(0f, vetoed.EvaluateScore(near.GetComponent<Intelligence>(), unitTiles, false));
            Assert.Null(far.GetComponent<Intelligence>().GetHigestDecision(unitTiles, false));

            int hp = Hp(b.Squad(4));
            EnemyTurn(b);

            MissionEndTests.NoExceptions();
            Assert.Equal(hp - 6, Hp(b.Squad(4)));
            Assert.Same(far, b.UnitAt(6, 6));
            Assert.Same(b.Combat.PlayerTeam, b.Combat.CurrentTeam);
        }

        [Fact]
        public void ConsiderationsPutTheNearestAndWeakestKeptTargetFirstLeaveOutTheActingUnitAndReadTheAssetsProgressRange()
        {
            var setup = new CombatScene.Setup { Goal = ScriptableObject.CreateInstance<SupremacyDescriptor>() };
            setup.Squad[0] = CombatScene.Soldier();
            setup.Squad[1] = CombatScene.Soldier();
            setup.Squad[2] = CombatScene.Medic();
            setup.Enemies.Add(new CombatScene.Enemy(CombatScene.Soldier("Republic"), 4, 3));
            CombatScene.Battle b = CombatScene.Start(setup);
            Intelligence ai = b.UnitAt(4, 3).GetComponent<Intelligence>();
            b.Squad(1).m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent = 5;
            b.Squad(2).m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent = 2;
            List<int> soldiers = new List<int> { b.Game.RoleLayerManager.NameToLayer("Soldier") };
            IsNear near = Consider<IsNear>();
            IsLowHP low = Consider<IsLowHP>();
            SceneBuilder.Set(near, "m_RoleFilter", soldiers);
            SceneBuilder.Set(low, "m_RoleFilter", soldiers);

            // The far full soldier, the nearer weaker medic the filter drops, then the middle soldier.
            TileController[] visited = { b.Tile(1, 3), b.Tile(3, 3), b.Tile(2, 3) };
            TileController[] targets = visited;
            near.Score(ai, ref targets);
            Assert.Equal(new[] { b.Tile(2, 3), b.Tile(1, 3) }, targets);
            targets = visited;
            float weakest = low.Score(ai, ref targets);
            Assert.Equal(new[] { b.Tile(2, 3), b.Tile(1, 3) }, targets);
            Assert.Equal(0.5f, weakest);

            targets = new[] { b.Tile(4, 3), b.Tile(1, 3) };
            Consider<IsTower>().Score(ai, ref targets);
            Assert.Equal(new[] { b.Tile(1, 3) }, targets);

            // The range as the asset's data holds it; supremacy progress is 1 while every enemy lives.
            IsInGoalProgress progress = Consider<IsInGoalProgress>();
            JsonUtility.FromJsonOverwrite("{\"m_MinProgress\":0.5,\"m_MaxProgress\":1}", progress);
            Assert.Equal(1f, progress.Score(ai, ref targets));
            MissionEndTests.NoExceptions();
        }
    }
}
