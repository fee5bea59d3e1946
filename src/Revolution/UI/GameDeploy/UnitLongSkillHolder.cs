/*
 * A long skill holder that uses the base loading unchanged.
 */
using Revolution.Game;
using Revolution.Game.GameTalents;

namespace Revolution.UI.GameDeploy
{
    public class UnitLongSkillHolder : UnitSkillHolderBase
    {
    }
}
