using Revolution.Game.Data.Mission;
using Revolution.Game.GameLayers;
using Revolution.Game.Map;
using Revolution.Game.Rewards;
using UnityEngine;

namespace Revolution.Game.Data
{
    /// <summary>
    /// Contains all the information about the mission determinated behaviours
    /// This include the owner(not the player ownr but the faction that own the mission(ennemies or player)
    /// the map that handle the initial state of the game
    /// and the goals that must be achieved to win
    /// </summary> 
    public class MissionData : ScriptableObject
    {

        /// <summary>
        /// The owner of this particular mission
        /// </summary>    
        [TeamLayer]
        public int m_OwnerTeam;
        /// <summary>
        /// The mission ID
        /// </summary> 
        [Tooltip("The mission ID")]
        public int m_MissionID;
        /// <summary>
        /// The phase that this mission belongs to
        /// </summary>
        [Tooltip("The phase that this mission belongs to")]
        public int m_PhaseId;
        /// <summary>
        /// The reward for complete this mission
        /// </summary>
        [Tooltip("The Reward to regular campaign")]
        public RewardUnitsPerActData m_RewardData;
        /// <summary>
        /// The reward to retake this mission
        /// </summary>
        [Tooltip("The Reward to retake")]
        public RewardUnitsPerActData m_RetakeRewardData;
        /// <summary>
        /// The mission name, use for identificate in the battle
        /// </summary>
        [Tooltip("The mission name")]
        public string m_MissionName = "Mission 0";
        /// <summary>
        /// The scene to be loaded in whle the ingame
        /// </summary>
        [Tooltip("The scene to load after deploy")]
        public string m_SceneToLoad = "SCN_Mission_0";
        /// <summary>
        /// The path of sprite of this mission
        /// </summary>
        [SerializeField]
        public string m_MissionThumbPath;
        /// <summary>
        /// Cache for MissionThumb. It is not serialized and starts empty on every load.
        /// </summary>
        private Sprite m_MissionThumbRef = null;
        /// <summary>
        /// The data for the Act 
        /// </summary>
        [Tooltip("The data for the Act")]
        public ActData m_ActData;

        /// <summary>
        /// the data for the Map
        /// </summary>
        public MapSpawnData m_MapSpawnData;

        /// <summary>
        /// The desscriptor reference for the main goal 1
        /// </summary>
        public MissionGoalDescriptor m_Goal;

        /// <summary>
        /// The descriptor reference for the retake main goal 1
        /// </summary>
        public MissionGoalDescriptor m_RetakeGoal;

        /// <summary>
        /// The ammount of CP given to Player after beating this mission on a retake
        /// </summary>
        [Tooltip("The ammount of CP given to Player after beat this mission first time")]
        public int m_CPRetakePrize = 20;

        /// <summary>
        /// The ammount of CP given to Player after beat this mission first time
        /// </summary>
        [Tooltip("The ammount of CP given to Player after beat this mission first time")]
        public int m_CPPrize = 15;


        /// <summary>
        /// The missions that will be available when this one is beaten
        /// </summary>
        [Tooltip("The missions that will be available when this one is beaten")]
        public int[] m_MissionsToEnable = new int[1];

        /// <summary>
        /// The localization Key for this level name (levelname intead of missionname)
        /// </summary>
        public string LevelNameLocalizeKey
        {
            // Example: phase 1, mission 3 gives "LevelNames-Chapter1/level03". "00" pads to at
            // least two digits.
            get { return "LevelNames-Chapter" + m_PhaseId + "/level" + m_MissionID.ToString("00"); }
        }

        /// <summary>
        /// Initialize the mission data with a mission Id and set deafult value
        /// </summary>
        /// <param name="id">The Mission ID</param>
        public void Init(int id)
        {
            m_MissionID = id;
            m_MissionName = "Mission " + m_MissionID.ToString("00");
            m_SceneToLoad = "SCN_Mission_" + m_MissionID.ToString("00");
        }

        /// <summary>
        /// The Sprite that will be loaded for the mission Thumb
        /// </summary>
        public Sprite MissionThumb
        {
            get
            {
                // Loads lazily on first access. If nothing loads at the path, the field stays null
                // and the load is retried on the next access.
                if (m_MissionThumbRef == null)
                {
                    m_MissionThumbRef = Resources.Load<Sprite>(m_MissionThumbPath);
                }

                return m_MissionThumbRef;
            }
        }
    }
}
