using UnityEngine;

namespace WeaponModule.Interfaces
{
    /// <summary>
    /// A weapon held in the secondary hand with its shell in the primary hand.
    /// </summary>
    public interface ITwoHandedWeaponView
    {
        Transform Shell { get; }
        Transform Weapon { get; }
        void SetHandlesTransforms(Transform primaryHandle, Transform secondaryHandle);
    }
}
