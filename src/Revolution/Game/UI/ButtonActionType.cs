/*
 * Whether a button offers only the attack action or all actions.
 */
namespace Revolution.Game.UI
{
	public enum ButtonActionType
	{
	  OnlyAttackAction,
	  AllActions
	}
}
