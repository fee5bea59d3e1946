/*
 * Marker attribute with no data; PoolManager tags its list of prefabs to pool with it.
 */
using UnityEngine;

public class PooledPrefabDataAttribute : PropertyAttribute
{
    public PooledPrefabDataAttribute()
    {
    }
}
