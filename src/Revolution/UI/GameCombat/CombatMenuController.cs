/*
 * Fills the combat menu's goal and title labels from the mission data as localization terms, and
 * offers two handlers that find the scene's CombatController and force a win or a loss. The
 * controller is looked up on each call, and when none exists nothing happens.
 */
using I2.Loc;

using Revolution.Game.Data;
using Revolution.Game.GameMenu;

using UnityEngine;

namespace Revolution.UI.GameCombat
{
    public class CombatMenuController : MonoBehaviour
    {
        public Localize m_MainGoalDescription;
        public Localize m_MissionTitle;

        internal void UpdateMissionInfo(MissionData missionData)
        {
            m_MainGoalDescription.SetTerm(missionData.m_Goal.m_GoalDescription);
            m_MissionTitle.SetTerm(missionData.LevelNameLocalizeKey);
        }

        public void FireVictory()
        {
            CombatController controller = FindObjectOfType<CombatController>();
            if (controller != null)
            {
                controller.BtWin();
            }
        }

        public void FireDefeat()
        {
            CombatController controller = FindObjectOfType<CombatController>();
            if (controller != null)
            {
                controller.BtLose();
            }
        }
    }
}
