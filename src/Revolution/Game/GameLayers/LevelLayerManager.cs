/*
 * Declares an empty property attribute and an empty GameLayer subclass.
 */
namespace Revolution.Game.GameLayers
{
    public class LevelLayerAttribute : UnityEngine.PropertyAttribute
    {
    }

    public class LevelLayerManager : GameLayer
    {
    }
}
