using UnityEngine;


/// <summary>
/// Defines a number of drawing options. </summary>
/// <remarks>
/// Internal use only.
/// </remarks>
public enum HelperType
{
    /// <summary>
    /// None is last, so the default value of an unset field is Cube, not None.
    /// </summary>
    Cube,
    Sphere,
    WireCube,
    WireSphere,
    Dot,
    Cross,
    X,
    Circle,
    Polygon,
    None
}
