/*
 * Destroy goal asset whose constructor sets the goal type to Destroy before saving.
 */
namespace Revolution.Game.Data.Mission
{
    public class DestroyDescriptor : MissionGoalDescriptor
    {
        public DestroyDescriptor()
        {
            m_Type = GoalType.Destroy;
        }
    }
}
