/*
 * Shows a talent's icon and its localized name, looked up under the term "SkillInfo/" followed by
 * the talent's name.
 */
using I2.Loc;
using Revolution.Game.GameTalents;
using UnityEngine;
using UnityEngine.UI;

namespace Revolution.UI.GameDeploy
{
    public class DeploySkillPopUp : MonoBehaviour
    {
        [SerializeField]
        protected Localize m_TalentNameLocalize;
        [SerializeField]
        protected Image m_Image;

        public void Set(TalentInfo info)
        {
            m_TalentNameLocalize.SetTerm("SkillInfo/" + info.m_Data.m_TalentName);
            m_Image.sprite = info.m_Data.m_Icon;
        }
    }
}
