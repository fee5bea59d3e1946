using System;
using Revolution.Game.GameMenu;
using Revolution.Game.Info;
using Revolution.Game.MissionSelection;
using UnityEngine;

namespace Revolution.Game.Dialog
{
    /// <summary>
    /// Picks the dialogs of a battle by whether the player has gained a mission of the current
    /// phase, that is won it at some point, and plays them on the combat controller's events. It
    /// sits on the combat controller's object, which calls Init once the mission is known.
    /// The battle waits on each dialog through DialogManager.OnDialogFinished: after the begin
    /// dialog the first turn starts, and after the win dialog the result is shown.
    /// </summary>
    public class OnMissionGainedConditionalTriggerFork : MonoBehaviour
    {
        /// <summary>
        /// The begin and win dialogs of one side of the fork. A dialog left empty is not played, and its event is
        /// left to the combat controller's own flow.
        /// </summary>
        [Serializable]
        public class DialogBranch
        {
            public DialogTriggerCustomEvent m_DialogOnBattleBegin;
            public DialogTriggerCustomEvent m_DialogOnBattleWin;
        }

        [Tooltip("The mission of the current phase whose gain decides the fork")]
        [SerializeField]
        private int m_MissionId;

        [SerializeField]
        private DialogBranch m_IfGained;
        [SerializeField]
        private DialogBranch m_IfNotGained;

        private CombatController m_CombatController;
        private DialogBranch m_Branch;

        /// <summary>
        /// Chooses the branch and subscribes only the events it has a dialog for. A begin listener
        /// makes the battle wait for a dialog to finish, and a win listener replaces the result, so
        /// an event with no dialog must stay unsubscribed.
        /// </summary>
        internal void Init()
        {
            m_CombatController = GetComponent<CombatController>();
            m_Branch = IsMissionGained() ? m_IfGained : m_IfNotGained;

            if (m_Branch.m_DialogOnBattleBegin != null)
            {
                m_CombatController.OnBattleBegin += OnBattleBegin;
            }

            if (m_Branch.m_DialogOnBattleWin != null)
            {
                m_CombatController.OnBlatteWin += OnBattleWin;
            }
        }

        /// <summary>
        /// Gained as the mission selection counts it: accomplished on its last play or DONE. A
        /// RETAKE mission was DONE before it was offered again, so it counts too.
        /// </summary>
        private bool IsMissionGained()
        {
            MissionInfo mission = m_CombatController.PlayerInfo.GetMissionInfo(m_MissionId);
            if (mission == null)
            {
                return false;
            }

            return mission.m_MissionAccomplished
                || mission.m_MissionState == MissionState.DONE
                || mission.m_MissionState == MissionState.RETAKE;
        }

        private void OnBattleBegin()
        {
            m_Branch.m_DialogOnBattleBegin.PlayDialog();
        }

        private void OnBattleWin()
        {
            m_Branch.m_DialogOnBattleWin.PlayDialog();
        }
    }
}
