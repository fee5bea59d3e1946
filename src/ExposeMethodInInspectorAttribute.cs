using System;

/// <summary>
/// Marker with no data. It tags a parameterless method so an editor inspector can show a button
/// that calls it.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class ExposeMethodInInspectorAttribute : Attribute
{
    public ExposeMethodInInspectorAttribute()
    {
    }
}
