/*
 * A Unity property attribute that only stores the name of a target property, given when it is
 * constructed.
 */
using UnityEngine;

public class ReferenceToPathAttribute : PropertyAttribute
{
    public readonly string r_targetProperty;
    public ReferenceToPathAttribute(string targetProperty)
    {
        this.r_targetProperty = targetProperty;
    }
}
