/*
 * Sorts the serialized team descriptors by m_TeamID on Awake, then returns them by position in the
 * array.
 */
using System.Linq;
using UnityEngine;

namespace Revolution.Game.Team
{
    public class TeamLibrary : MonoBehaviour
    {
        [SerializeField]
        private TeamDescriptor[] m_Teams;

        private void Awake()
        {
            Setup();
        }

        private void Setup()
        {
            m_Teams = m_Teams.OrderBy(t => t.m_TeamID).ToArray();
        }

        public TeamDescriptor GetTeam(int teamId)
        {
            // teamId is used as an array index into the sorted array, so it matches m_TeamID only
            // when the ids run 0, 1, 2 without gaps. An index outside the array throws.
            return m_Teams[teamId];
        }
    }

}
