/*
 * Tile range kinds: none, a movement range, or a reach range.
 */
namespace Revolution.Game.Map
{
	public enum TileRangeType
	{
	  None,
	  Move,
	  Reach
	}
}
