/*
 * Asset that stores a mission's team data, its display name and the scene loaded after deploy.
 * Tooltips describe the name and scene fields in the inspector.
 */
using UnityEngine;
using Revolution.Game.Info;
using Revolution.Game.Team;

namespace Revolution.Game.Data
{
    public class MissionBriefingData : ScriptableObject
    {

        public TeamData m_TeamData;

        [Tooltip("The mission name")]
        public string m_MissionName = "Mission 0";

        [Tooltip("The scene to load after deploy")]
        public string m_SceneToLoad = "SCN_Mission_0";

        

        public void Init()
        {
            
        }
    }
}
