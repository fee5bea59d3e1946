using Revolution.Game.Data;
using UnityEngine;
using UnityEngine.Video;


namespace Revolution.Game.Cinematics
{
    /// <summary>
    /// Stores required variables to trigger a Cinematic
    /// </summary>
    public class CinematicData : ScriptableObject
    {
        /// <summary>
        /// Add any cinematics here and they will play when the corresponding event happens in the game
        /// </summary>
        public Cinematic m_CinematicPrefab;
        /// <summary>
        /// Matched with m_Type by CinematicController.TriggerEvent to pick this cinematic.
        /// </summary>
        public MissionData m_Mission;
        public CinematicController.EventType m_Type;
        [Tooltip("If it plays before map selection, should it skip deploy?")]
        public bool m_SkipDeploy;
        [Tooltip("Is there any other cinematic that must start just after this one ends?")]
        public CinematicData m_StartNext;

        public enum CinematicType
        {
            Movie,
            InGame
        }
        public CinematicType m_cinematicType = CinematicType.InGame;
        
        public VideoClip m_Movie;

        /// <summary>
        /// Seconds a Movie cinematic runs before it is stopped.
        /// </summary>
        public float m_MovieDuration;
    }
}
