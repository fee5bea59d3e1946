/*
 * Holds this unit's state objects and switches between them through ChangeState. Each controller
 * creates its own instance of every state, so units never share them. It raises OnPerformStart and
 * OnPerformFinished when a state reports that its action began or ended.
 */
using Revolution.Game.Unit;
using System;
using UnityEngine;
using TortaRia.Core.GenericStateMachine;

namespace Revolution.Game.Unit
{
    public class UnitStateController : GameEntity
    {
        /// <summary>
        /// Plain Action delegates: += adds a listener, while assigning replaces every listener
        /// already attached.
        /// </summary>
        public Action OnPerformStart;
        public Action OnPerformFinished;
        public UnitFacade m_UnitFacade;

        internal State m_AttackState = new AttackState();
        internal State m_CounterAttackState = new CounterAttackState();
        internal State m_DieState = new DieState();
        internal State m_HealState = new HealState();
        internal State m_ReceiveHealState = new ReceiveHealState();
        internal State m_IdleState = new IdleState();
        internal State m_JoinInState = new JoinInState();
        internal State m_EjectAutoState = new EjectAutoState();
        internal State m_MoveState = new MoveState();
        internal State m_ReceiveDamageState = new ReceiveDamageState();
        internal State m_TiredState = new TiredState();
        internal State m_GainXpState = new GainXpState();
        internal State m_LevelUpState = new LevelUpState();
        internal State m_RepairState = new RepairState();
        internal State m_ReceiveRepairState = new ReceiveRepairState();

        public void ChangeState(State state)
        {
            // A request for the idle state while already idle is ignored. Any other request,
            // including the current non-idle state, goes to SetState again.
            if (state == m_IdleState && GetCurrentState() == state) return;
            SetState(state);
        }

        internal void PerformStart(State state)
        {
            if (this.OnPerformStart != null)
            {
                this.OnPerformStart();
            }
        }

        internal void PerformFinished(State state)
        {
            if (this.OnPerformFinished != null)
            {
                this.OnPerformFinished();
            }
        }
    }
}
