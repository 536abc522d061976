/*
 * Abstract Unity component through which a projectile's flight is launched, stopped and predicted.
 * ProjectileController finds it with GetComponent and calls Deactivate on it after a ground hit
 * and from its own Deactivate.
 */
using UnityEngine;
using WeaponModule.Interfaces;

namespace Assets.Scripts.WeaponModule
{
    public abstract class BaseMover : MonoBehaviour, IMover
    {
        public abstract bool Activated { get; }

        public abstract void BeginMove(Rigidbody2D rigidbody2D, float force, Vector2 direction);

        public abstract void Deactivate();

        public abstract Vector2 GetVelocity(float force, Vector2 direction);

        public abstract Vector2 GetPositionInPath(float force, Vector2 direction, Vector3 startingPos, float targetTime);

        public abstract Vector2 CalculateTrajectoryVelocity(Vector2 origin, Vector2 target, float timeToReachTarget);
    }
}
