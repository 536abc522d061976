using UnityEngine;

/// <summary> Anchor type for gizmos.</summary>
public enum RectType
{
    /// <summary>
    /// LeftUpper is zero, so it is the anchor an unset field defaults to.
    /// </summary>
    LeftUpper,
    RightUpper,
    LeftBottom,
    RightBottom
}
