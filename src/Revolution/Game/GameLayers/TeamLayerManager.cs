/*
 * Declares an empty property attribute and an empty GameLayer subclass.
 */
namespace Revolution.Game.GameLayers
{
    public class TeamLayerAttribute : UnityEngine.PropertyAttribute
    {
    }

    public class TeamLayerManager : GameLayer
    {
    }
}
