/*
 * Describes one enemy spawn: position, team, role, auto type, level and random-placement options,
 * with the string fields edited through the layer-name drawers. When a random flag is on, the
 * first play-time read of Role or AutoType picks one layer name at random from the stored mask and
 * saves it. That choice stays latched until ResetRandomSetupFlags clears the flags.
 */
using UnityEngine;

namespace Revolution.Game.Map
{
    [System.Serializable]
    public class EnemySpawnData
    {
        /// <summary>
        /// The auto drawers are given 9 and 7 as start index and length, and the auto mask is
        /// stored relative to index 9.
        /// </summary>
        public const int AUTO_START_INDEX = 9;
        public const int AUTO_LENGTH_RANGE = 7;
        public Vector2 m_Position;
        

        /// <summary>
        /// These latches are not serialized, so each starts false; they make a random pick happen
        /// only once.
        /// </summary>
        bool m_ChosenRole;
        bool m_ChosenAuto;

        [SerializeField, MapSpawnFactionProperty()]
        private string m_Team;
        public string Team
        {
            get
            {
                return m_Team;
            }
            set
            {
                m_Team = value;
            }
        }

        [SerializeField, Space]
        [Header("Role Configuration")]
        bool m_IsRoleRandom;

        [SerializeField, MapSpawnUnitProperty(false)]
        string m_Role;

        [SerializeField, MapSpawnUnitProperty(true)]
        int m_RandomRoleSelection;
        public string Role
        {
            get
            {
                // Outside play mode the stored string is returned unchanged, so editing never
                // triggers a pick.
                if (m_IsRoleRandom && !m_ChosenRole && Application.isPlaying)
                {
                    // A mask of 0 becomes -1 with all bits set, so an empty selection lets every
                    // role layer be drawn; the -1 is written back to the field.
                    m_ChosenRole = true;
                    //if selected is 0 - precise all
                    m_RandomRoleSelection = m_RandomRoleSelection == 0 ? -1 : m_RandomRoleSelection;
                    //get all bits
                    string[] layers = GameManager.Instance.RoleLayerManager.GetLayers(m_RandomRoleSelection);
                    //chose random layer
                    m_Role = layers[Random.Range(0, layers.Length)];
                }
                return m_Role;
            }
            set
            {
                m_Role = value;
            }
        }
        
        [SerializeField, Space]
        [Header("Auto Configuration")]
        bool m_IsAutoRandom;

        [SerializeField, MapSpawnUnitProperty(AUTO_START_INDEX, AUTO_LENGTH_RANGE)]
        string m_AutoType;

        [SerializeField, MapSpawnUnitProperty(AUTO_START_INDEX, AUTO_LENGTH_RANGE, true)]
        int m_RandomAutoSelection;
        public string AutoType
        {
            get
            {
                if (m_IsAutoRandom && !m_ChosenAuto && Application.isPlaying)
                {
                    // The relative mask is shifted to absolute bits: 0b101 << 9 gives bits 9 and
                    // 11. A 0 mask becomes -1, and -1 << 9 keeps every bit from 9 upward set.
                    m_ChosenAuto = true;
                    //if selected is 0 - precise all
                    m_RandomAutoSelection = m_RandomAutoSelection == 0 ? -1 : m_RandomAutoSelection;
                    //get all bits
                    string[] layers = GameManager.Instance.RoleLayerManager.GetLayers(m_RandomAutoSelection  << AUTO_START_INDEX);
                    //chose random layer
                    m_AutoType = layers[Random.Range(0, layers.Length)];
                }
                return m_AutoType;
            }
            set
            {
                m_AutoType = value;
            }
        }

        [Tooltip("This is used for some certain kinds of mission goals")]
        public bool m_Target;

        [Tooltip("Used to spawn units in a random range")]
        public bool m_HasRandomRange;
        [Range(-10, 10)]
        public int m_XRange;
        [Range(-10, 10)]
        public int m_YRange;

        [Tooltip("Boolean used to select team random between Mercenaries and Republic")]
        public bool m_SelectRandomTeamToRetake = true;

        [Space]
        [Range(1, 3)]
        public int m_Level = 1;

        /// <summary>
        /// After this runs, the next play-time read of a random Role or AutoType draws a new value.
        /// </summary>
        public void ResetRandomSetupFlags()
        {
            m_ChosenRole = false;
            m_ChosenAuto = false;
        }
    }

}
