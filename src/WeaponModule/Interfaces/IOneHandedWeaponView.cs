using UnityEngine;

namespace WeaponModule.Interfaces
{
    /// <summary>
    /// A weapon held in the primary hand by its shell.
    /// </summary>
    public interface IOneHandedWeaponView
    {
        Transform Shell { get; }
        void SetHandleTransform(Transform handleTransform);
    }
}
