/*
 * A weapon whose weapon and shell transforms are attached to two hand handles. The weapon goes to
 * the secondary handle and the shell to the primary one, each snapped to the handle's origin.
 * Projectiles are parented to the shell.
 */
using UnityEngine;
using WeaponModule.Interfaces;

namespace Assets.Scripts.WeaponModule
{
    public class TwoHandedWeapon : BaseWeapon, ITwoHandedWeaponView
    {
        [SerializeField] private Transform _weaponTransform;
        [SerializeField] private Transform _shellTransform;
        
        public Transform Weapon
        {
            get => _weaponTransform;
            set => _weaponTransform = value;
        }

        public Transform Shell
        {
            get => _shellTransform;
            set => _shellTransform = value;
        }

        public void SetHandlesTransforms(Transform primaryHandle, Transform secondaryHandle)
        {
            if (_weaponTransform != null)
            {
                // SetParent keeps the world pose by default, so the local reset that follows is
                // what snaps it onto the handle.
                _weaponTransform.SetParent(secondaryHandle);
                _weaponTransform.localPosition = Vector3.zero;
                _weaponTransform.localRotation = Quaternion.Euler(Vector3.zero);
            }

            // Shell reads the same field as _shellTransform.
            if (Shell != null)
            {
                _shellTransform.SetParent(primaryHandle);
                _shellTransform.localPosition = Vector3.zero;
                _shellTransform.localRotation = Quaternion.Euler(Vector3.zero);
            }
        }

        /// <summary>
        /// Returns null when no shell transform is assigned.
        /// </summary>
        public override Transform GetProjectileParent() => Shell;
    }
}
