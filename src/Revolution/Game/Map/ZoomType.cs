/*
 * Internal zoom levels Near, Middle and Far, usable only within this assembly.
 */
namespace Revolution.Game.Map
{
	internal enum ZoomType
	{
	  Near,
	  Middle,
	  Far
	}
}
