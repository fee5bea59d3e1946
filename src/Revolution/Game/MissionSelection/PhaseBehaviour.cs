/*
 * Scene data for one map phase: its id, pins, paths, level-name objects and both background
 * sprites.
 */
using UnityEngine;
namespace Revolution.Game.MissionSelection
{
    public class PhaseBehaviour : MonoBehaviour
    {
        public int m_PhaseId;
        public GameObject[] m_UIPaths;
        public GameObject[] m_LevelNames;
        public MissionSelectionHolder[] m_Holders;

        #region Sprites

        public Sprite m_mapBackground_right;
        public Sprite m_mapBackground_left;

        #endregion
    }
}
