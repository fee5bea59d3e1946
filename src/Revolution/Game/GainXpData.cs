/*
 * Value pairing a unit controller with an XP amount; its constructor fills both fields together.
 */
using Revolution.Game.Unit;

namespace Revolution.Game
{
    public struct GainXpData
    {
        public int m_XP;
        public UnitController m_UnitController;

        public GainXpData(UnitController controller, int xp)
        {
            m_UnitController = controller;
            m_XP = xp;
        }
    }
}
