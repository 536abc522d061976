/*
 * Weapon whose shell transform can be moved onto a hand handle. The shell also serves as the
 * parent for spawned projectiles through GetProjectileParent.
 */
using UnityEngine;
using WeaponModule;
using WeaponModule.Interfaces;

namespace Assets.Scripts.WeaponModule
{
    public class OneHandedWeapon : BaseWeapon, IOneHandedWeaponView
    {
        [SerializeField] private Transform _shellTransform;

        public Transform Shell
        {
            get => _shellTransform;
            set => _shellTransform = value;
        }

        /// <summary>
        /// Re-parents the shell to the handle and snaps it to the handle's origin while keeping its
        /// previous local rotation values. Does nothing when no shell is assigned.
        /// </summary>
        public void SetHandleTransform(Transform handleTransform)
        {
            if (_shellTransform != null)
            {
                Vector3 shellLocalRotation = _shellTransform.localEulerAngles;
                _shellTransform.SetParent(handleTransform);
                _shellTransform.localPosition = Vector3.zero;
                _shellTransform.localEulerAngles = shellLocalRotation;
            }
        }

        public override Transform GetProjectileParent()
        {
            return Shell;
        }
    }
}
