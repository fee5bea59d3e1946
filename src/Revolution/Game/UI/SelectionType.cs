/*
 * Four selection kinds: unit range, interaction, tile info, unit info.
 */
namespace Revolution.Game.UI
{
	public enum SelectionType
	{
	  UnitRange,
	  Interaction,
	  TileInfo,
	  UnitInfo,
	}
}
