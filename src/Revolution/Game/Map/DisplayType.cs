/*
 * Eleven map display states, with NotSelected as the default zero value.
 */
namespace Revolution.Game.Map
{
	public enum DisplayType
	{
	  NotSelected,
	  Selected,
	  Move,
	  Enemy,
	  EnemyMove,
	  JoinAuto,
	  Repair,
	  Heal,
	  Reach,
	  Buff,
	  Eject
	}
}
