using UnityEngine;

namespace WeaponModule.Interfaces
{
    public interface IMover
    {
        /// <summary>
        /// The launch velocity that brings a projectile from origin to target in the given time.
        /// </summary>
        Vector2 CalculateTrajectoryVelocity(Vector2 origin, Vector2 target, float timeToReachTarget);
    }
}
