/*
 * Holds the state of one unit interaction: the acting unit, the target tile, battle data for both
 * sides, the path and the list of possible actions. Actions are stored as Type values and each Has
 * method checks membership against the matching public Type field. One instance can be reused,
 * since ClearData returns every field to its empty state without reallocating.
 */
using System;
using System.Collections.Generic;
using TortaRia.Core.Messaging;
using Revolution.Game.GameActions;
using Revolution.Game.Map;
using Revolution.Game.Messaging.Event;
using Revolution.Game.Unit;
using Revolution.Game.UI;

namespace Revolution.Game {
    public class InteractionData {
        /// <summary>
        /// Referência ao objeto que chama essas interações
        /// </summary>
		internal UnitController m_Performer;
        
        /// <summary>
        /// Referência ao objeto que recebe as interações
        /// </summary>
		internal TileController m_Receiver;
        internal BattleData m_BattleDataPerformer;
        internal BattleData m_BattleDataReceiver;
        /// <summary>
        /// Possible actions, matched by Type equality. The Add methods append without checking, so
        /// a type can appear twice; the Has methods still return true once.
        /// </summary>
        internal List<Type> m_Actions;
        /// <summary>
        /// Reused list, emptied in ClearData rather than replaced.
        /// </summary>
        internal List<TileController> m_CurrentPath;
        /// <summary>
        /// NONE after ClearData until a side is set.
        /// </summary>
        internal Alignment m_CurrentPlayingTeam;
		internal UIFeedbackType m_FeedbackType;

        internal BaseInteractableController m_CurrentClickedInteractable;

        // Actions
        public Type m_AttackType = typeof(AttackAction);
        public Type m_EjectType = typeof (EjectAction);
        public Type m_HealType = typeof (HealAction);
        public Type m_JoinInType = typeof (JoinInAction);
        public Type m_MoveType = typeof (MoveAction);
        public Type m_RepairType = typeof (RepairAction);
        public Type m_CancelType = typeof (CancelAction);
        public Type m_WaitType = typeof (WaitAction);
        public Type m_CounterAttackType = typeof(CounterAttackAction);
        /// <summary>
        /// False after ClearData; AddCounterAttack only appends to m_Actions and does not set it.
        /// </summary>
        internal bool m_HasCounterAttack;
        internal TileController m_LastPerformerPosition;
        public bool m_IsHitPilot;

        /// <summary>
        /// The lists are created before ClearData because ClearData calls Clear on them and would
        /// fail on null.
        /// </summary>
        public InteractionData() {
            m_BattleDataPerformer = new BattleData();
            m_BattleDataReceiver = new BattleData();
            m_Actions = new List<Type>();
            m_CurrentPath = new List<TileController>();
            ClearData();
        }

        /// <summary>
        /// m_DamageInformation is a struct, so each BattleData holds one from the start and these
        /// two calls only reset it.
        /// </summary>
        public void ClearData() {
            m_BattleDataPerformer.m_DamageInformation.ClearData();
            m_BattleDataReceiver.m_DamageInformation.ClearData();
            m_CurrentClickedInteractable = null;
            
            m_Performer = null;
            m_Receiver = null;
            m_CurrentPlayingTeam = Alignment.NONE;
            m_FeedbackType = UIFeedbackType.NONE;
            m_CurrentPath.Clear();
            m_Actions.Clear();
            m_LastPerformerPosition = null;
            m_HasCounterAttack = false;
            m_IsHitPilot = false;
        }

        /// <summary>
        /// The null and empty checks return false before Contains; the same pattern repeats in
        /// every Has method below.
        /// </summary>
        public bool HasAttack() {
            if (m_Actions == null || m_Actions.Count == 0) {
                return false;
            }
            return m_Actions.Contains(m_AttackType);
        }

        public bool HasHeal() {
            if (m_Actions == null || m_Actions.Count == 0) {
                return false;
            }
            return m_Actions.Contains(m_HealType);
        }

        public bool HasRepair() {
            if (m_Actions == null || m_Actions.Count == 0) {
                return false;
            }
            return m_Actions.Contains(m_RepairType);
        }

        public bool HasJoinIn() {
            if (m_Actions == null || m_Actions.Count == 0) {
                return false;
            }
            return m_Actions.Contains(m_JoinInType);
        }

        public bool HasMove() {
            if (m_Actions == null || m_Actions.Count == 0) {
                return false;
            }
            return m_Actions.Contains(m_MoveType);
        }

        /// <summary>
        /// Appended whenever called, so calling it twice adds two entries.
        /// </summary>
        public void AddCancelAction() {
            m_Actions.Add(m_CancelType);
        }

        public void AddWaitAction() {
            m_Actions.Add(m_WaitType);
        }

        public bool HasCancel() {
            if (m_Actions == null || m_Actions.Count == 0) {
                return false;
            }
            return m_Actions.Contains(m_CancelType);
        }

        public bool HasWait() {
            if (m_Actions == null || m_Actions.Count == 0) {
                return false;
            }
            return m_Actions.Contains(m_WaitType);
        }

        public void AddMove() {
            m_Actions.Add(m_MoveType);
        }

        public void AddCounterAttack() {
            m_Actions.Add(m_CounterAttackType);
        }

        public bool HasEject() {
            if (m_Actions == null || m_Actions.Count == 0) {
                return false;
            }
            return m_Actions.Contains(m_EjectType);
        }
    }

    /// <summary>
    /// m_DamageInformation is a struct, so it is never null; it starts zeroed.
    /// </summary>
    public class BattleData {
        public DamageInformation m_DamageInformation;

        public BattleData() {}
    }
}
