/*
 * A Unity asset that holds an array of unit data for one team.
 */
using Revolution.Game.Unit;
using UnityEngine;

namespace Revolution.Game.Team
{

    public class TeamData : ScriptableObject
    {
        public UnitData[] m_TeamUnits;
    }
}
