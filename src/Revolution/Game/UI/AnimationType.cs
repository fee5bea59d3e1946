/*
 * Chooses which UI part animates: Journal, Infos, or All.
 */
namespace Revolution.Game.UI
{
	public enum AnimationType
	{
	  Journal,
	  Infos,
	  All
	}
}
