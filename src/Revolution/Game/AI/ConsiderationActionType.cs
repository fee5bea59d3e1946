/*
 * Two options, Filter or Order, classifying what a consideration action does.
 */
namespace Revolution.Game.AI
{
	public enum ConsiderationActionType
	{
	  Filter,
	  Order
	}
}
