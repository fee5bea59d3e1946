/*
 * Declares a mission rule type that inherits all its behavior from DestroyRule, overriding
 * nothing.
 */
using Revolution.Game.GameMenu;
using Revolution.Game.Data;
using Revolution.Game.Data.Mission;

namespace Revolution.Game.Mission
{
    public class DefeatRule : DestroyRule
    {
        /// <summary>
        /// Passes both arguments unchanged to the DestroyRule constructor.
        /// </summary>
        public DefeatRule(MissionGoalDescriptor descriptor, CombatController controller) : base(descriptor, controller)
        {
        }
    }
}
