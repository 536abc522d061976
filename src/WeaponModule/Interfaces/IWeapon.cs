using UnityEngine;

namespace WeaponModule.Interfaces
{
    /// <summary>
    /// A weapon held by a character: aiming creates the projectile, UpdateParameters sets force and
    /// direction, Shoot releases it.
    /// </summary>
    public interface IWeapon
    {
        /// <summary>
        /// Null once the weapon is destroyed.
        /// </summary>
        GameObject GameObject { get; }
        GameObject CurrentProjectile { get; }
        GameObject ProjectilePrefab { get; }
        float MaxShootingForce { get; }

        void StartAiming(bool withTrajectory = true);
        void UpdateParameters(float forcePrecent, Vector2 direction);
        void Shoot();
        void Hide();
        void ActivateSkill();
        IWeaponSkill GetWeaponSkill();
        IMover GetProjectileMover();
        Vector2 CalculateOffset();
    }
}
