/*
 * Writes the mission's defeated enemies, defeated allies and stolen autos into three labels each
 * time Set is called.
 */
using UnityEngine;
using Revolution.Game.Info;
using TMPro;

namespace Revolution.UI.GameCombat
{
    /// <remarks>
    /// <para>Creation : 07/09/2020</para>
    /// </remarks>
    public class MissionReport : MonoBehaviour
    {
        public TextMeshProUGUI m_EnemiesDefeted;
        public TextMeshProUGUI m_AlliesDefeated;
        public TextMeshProUGUI m_AutosStolen;

        /// <summary>
        /// "D2" pads integers to at least two digits, e.g. 7 shows as "07" while 123 stays "123".
        /// </summary>
        private string m_decinalformat = "D2";

        public void Set(MissionInfo missionInfo)
        {   
            m_EnemiesDefeted.text = missionInfo.m_EnemiesDefeated.ToString(m_decinalformat);
            m_AlliesDefeated.text = missionInfo.m_AlliesDefeated.ToString(m_decinalformat);
            m_AutosStolen.text = missionInfo.m_AutosStolen.ToString(m_decinalformat);

        }
    }

}
