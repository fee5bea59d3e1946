/*
 * Fills the mission intro panel from a MissionData. The level name, goal title and goal
 * description are looked up as localization terms through LocalizationManager, and the goal icon
 * is copied straight from the goal data.
 */
using Revolution.Game.Data;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
public class CombatStartUI : MonoBehaviour
{
    [SerializeField]
    public TMPro.TextMeshProUGUI m_MissionTitle;
    [SerializeField]
    public TMPro.TextMeshProUGUI m_MissionGoalTitle;
    [SerializeField]
    public TMPro.TextMeshProUGUI m_MissionGoalDesc;

    public Image m_MissionGolIcon;

    public void Show(MissionData missionData)
    {
        m_MissionTitle.text = LocalizationManager.GetTermTranslation(missionData.LevelNameLocalizeKey);
        m_MissionGoalTitle.text = LocalizationManager.GetTermTranslation(missionData.m_Goal.m_GoalName);
        m_MissionGoalDesc.text = LocalizationManager.GetTermTranslation(missionData.m_Goal.m_GoalDescription);
        // The sprite is assigned as-is, with no localization step.
        m_MissionGolIcon.sprite = missionData.m_Goal.m_GoalSprite;
    }
}
