/*
 * Defeat goal asset: the base constructor sets Destroy first, then this constructor sets Defeat.
 */
namespace Revolution.Game.Data.Mission
{
    public class DefeatDescriptor : DestroyDescriptor
    {
        public DefeatDescriptor()
        {
            m_Type = GoalType.Defeat;
        }
    }
}
