using UnityEngine;

/// <summary>
/// Options to define how Unity's RigidBody Component should be synchronized by the PhotonRigidbodyView.
/// </summary>
public enum OnSerializeRigidBody
{
    /// <summary>
    /// Will synchronize only the Rigidbodys velocity.
    /// </summary>
    OnlyVelocity,

    /// <summary>
    /// Will synchronize only the Rigidbodys angularVelocity.
    /// </summary>
    OnlyAngularVelocity,

    /// <summary>
    /// Synchronizes Velocity and angularVelocity in one call.
    /// </summary>
    All
}
