/*
 * Abstract skill component owned by a weapon. Subclasses keep the projectile in flight and guard
 * activation with the CanActive and IsActive flags, then act on that projectile when Active is
 * called.
 */
using UnityEngine;
using WeaponModule.Interfaces;

namespace Assets.Scripts.WeaponModule
{
    public abstract class BaseWeaponSkill : MonoBehaviour, IWeaponSkill
    {
        public IWeapon OwnerWeapon { get; set; }
        public abstract GameObject ActiveProjectile { get; set; }

        public abstract float Damage { get; set; }

        public abstract bool IsUsable { get; set; }

        public abstract bool IsActive { get; set; }
        public abstract bool CanActive { get; set; }

        public abstract void Active();
    }
}
