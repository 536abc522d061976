using UnityEngine;

/// <summary>
/// Options to define how Unity's Transform Component should be synchronized by the PhotonTransformView.
/// </summary>
public enum OnSerializeTransform
{
    /// <summary>
    /// Only synchronize the position of the Transform.
    /// </summary>
    OnlyPosition,

    /// <summary>
    /// Only synchronize the rotation of the Transform.
    /// </summary>
    OnlyRotation,

    /// <summary>
    /// Only synchronize the scale of the Transform.
    /// </summary>
    OnlyScale,

    /// <summary>
    /// Synchronize position and rotation of the Transform.
    /// </summary>
    PositionAndRotation,

    /// <summary>
    /// Use to synchronize position, rotation and scale.
    /// </summary>
    All
}
