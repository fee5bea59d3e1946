namespace Revolution.Game
{
    /// <summary>
    /// Property marker for fields that hold a role layer mask.
    /// </summary>
    public class RoleLayerMaskAttribute : UnityEngine.PropertyAttribute
    {
    }
}
