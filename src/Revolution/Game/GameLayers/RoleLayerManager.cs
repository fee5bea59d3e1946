/*
 * Declares an empty property attribute and an empty GameLayer subclass.
 */
namespace Revolution.Game.GameLayers
{
    public class RoleLayerAttribute : UnityEngine.PropertyAttribute
    {
    }

    public class RoleLayerManager : GameLayer
    {
    }
}
