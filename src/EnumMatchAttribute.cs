using System;
using UnityEngine;

/// <summary>
/// Marks an array whose slots follow the values of an enum, one slot per value in declared order,
/// so an editor drawer can label each slot with its value's name.
/// </summary>
public class EnumMatchAttribute : PropertyAttribute
{
    public readonly Type r_EnumType;

    public EnumMatchAttribute(Type enumType)
    {
        this.r_EnumType = enumType;
    }
}
