/*
 * Four map directions; the declared order left, bottom, right, top gives them values zero to
 * three.
 */
namespace Revolution.Game.Map
{
	public enum Direction
	{
        LEFT, 
        BOTTOM, 
        RIGHT, 
        TOP,
	};
}
