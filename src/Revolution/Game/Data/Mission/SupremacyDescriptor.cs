/*
 * Supremacy goal asset whose constructor sets the goal type to Supremacy before saving.
 */
namespace Revolution.Game.Data.Mission
{
    public class SupremacyDescriptor : MissionGoalDescriptor
    {
        public SupremacyDescriptor()
        {
            m_Type = GoalType.Supremacy;
        }
    }
}
