/*
 * Attack kinds with explicit values: gun tiers 12 to 15, tower gun and melee kinds 33 to 36.
 */
namespace Revolution.Game.Unit
{
	public enum AttackTypeEnum
	{
	  GUN_WEAK = 12,
	  GUN_MEDIUM = 13,
	  GUN_STRONG = 14,
	  GUN_STRONGEST = 15,
	  GUN_TOWER = 33,
	  CLUB = 34,
	  SWORD = 35,
	  CLAWS = 36,
	}
}
