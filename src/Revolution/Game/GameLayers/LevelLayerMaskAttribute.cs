/*
 * Declares an empty Unity property attribute with no members of its own.
 */
namespace Revolution.Game.GameLayers
{
    public class LevelLayerMaskAttribute : UnityEngine.PropertyAttribute
    {
    }
}
