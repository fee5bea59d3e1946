/*
 * Runs a three-phase turn cycle as a state machine. Awake builds an intro, a gameplay and an end
 * state, and MoveToNextState either steps to the next phase or jumps to a requested one. Each
 * state's Enter casts the owning entity back to Turn and raises that phase's callback, so
 * listeners react to phase changes.
 */
using TortaRia.Core.GenericStateMachine;
using System;

namespace Revolution.Game.GameCombat.Turns
{
    public class Turn : GameEntity
    {
        /// <summary>
        /// The array is indexed by (int)TurnType - 1. Its slots stay null until Awake runs, so
        /// MoveToNextState must not be called before Awake.
        /// </summary>
        private State[] m_States = new State[3];
        private TurnType m_CurrentTurn;
        public Action OnBattleStart;
        public Action OnTurnIntro;
        public Action OnTurnStarted;
        public Action OnNextTurn;

        public override void Awake()
        {
            base.Awake();

            m_States[0] = new TurnStartState();
            m_States[1] = new TurnGameplayState();
            m_States[2] = new TurnEndState();
        }

        internal void MoveToNextState(TurnType turnType = TurnType.NONE)
        {
            // With NONE the value wraps 1, 2, 3, then back to 1. From 3, 3 % 3 + 1 = 1 selects
            // m_States[0], the start state, and the default value 0 also steps to 1. An explicit
            // turnType must convert to 1 to 3, or the index falls outside the array.
            m_CurrentTurn = turnType == TurnType.NONE ? (TurnType)((int)m_CurrentTurn % 3 + 1) : turnType;
            SetState(m_States[(int)m_CurrentTurn - 1]);
        }
    }

    public class TurnEndState : State
    {
        private Turn m_Turn;

        public override void Enter(GameEntity entity)
        {
            base.Enter(entity);

            m_Turn = (Turn)entity;

            if (m_Turn.OnNextTurn != null)
            {
                m_Turn.OnNextTurn();
            }
        }

        public override void Exit(GameEntity entity)
        {
            base.Exit(entity);
        }
    }

    public class TurnGameplayState : State
    {
        private Turn m_Turn;

        public override void Enter(GameEntity entity)
        {
            base.Enter(entity);

            m_Turn = (Turn)entity;

            if (m_Turn.OnTurnStarted != null)
            {
                m_Turn.OnTurnStarted();
            }
        }

        public override void Exit(GameEntity entity)
        {
            base.Exit(entity);
        }
    }

    public class TurnStartState : State
    {
        private Turn m_Turn;

        public override void Enter(GameEntity entity)
        {
            base.Enter(entity);

            m_Turn = (Turn)entity;

            if (m_Turn.OnTurnIntro != null)
            {
                m_Turn.OnTurnIntro();
            }
        }

        public override void Exit(GameEntity entity)
        {
            base.Exit(entity);
        }
    }
}
