/*
 * A short skill holder whose Load does nothing beyond the base Load.
 */
using Revolution.Game.GameTalents;

namespace Revolution.UI.GameDeploy
{
    public class UnitShortSkillHolder : UnitSkillHolderBase
    {
        internal override void Load(TalentInfo info)
        {
            base.Load(info);
        }
    }
}
