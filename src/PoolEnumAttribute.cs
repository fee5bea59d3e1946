/*
 * Marker attribute with no data; PoolManager tags its pool id field with it.
 */
using UnityEngine;

public class PoolEnumAttribute : PropertyAttribute
{
    public PoolEnumAttribute()
    {
    }
}
