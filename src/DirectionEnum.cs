/// <summary>
/// The four grid directions a unit walks in or an effect faces. Up and down run along the map's
/// z axis, left and right along x.
/// </summary>
public enum DirectionEnum
{
    UP,
    DOWN,
    LEFT,
    RIGHT,
}
