/*
 * Launches a projectile with a fixed initial velocity and predicts its ballistic path under
 * Physics2D gravity, ignoring drag. BeginMove sets the velocity directly instead of applying a
 * force. Deactivate only clears the Activated flag and leaves the body untouched.
 */
using UnityEngine;

namespace Assets.Scripts.WeaponModule
{
    public class SimpleMover : BaseMover
    {
        private Rigidbody2D _projectileRigidbody2D;

        private bool _isActive = true;

        public override bool Activated => _isActive;

        public override void Deactivate()
        {
            _isActive = false;
        }

        public override void BeginMove(Rigidbody2D rigidbody2D, float force, Vector2 direction)
        {
            _projectileRigidbody2D = rigidbody2D;
            _projectileRigidbody2D.simulated = true;
            _projectileRigidbody2D.velocity = GetVelocity(force, direction);
            _isActive = true;
        }

        /// <summary>
        /// Velocity is direction scaled by force, so a non-unit direction changes speed: direction
        /// (3,4) with force 2 gives (6,8).
        /// </summary>
        public override Vector2 GetVelocity(float force, Vector2 direction)
        {
            return direction * force;
        }

        /// <summary>
        /// Example: velocity (6,8), gravity (0,-9.81) and t = 1 from the origin give (6, 3.095).
        /// </summary>
        public override Vector2 GetPositionInPath(float force, Vector2 direction, Vector3 startingPos, float targetTime)
        {
            float t = targetTime;
            Vector3 velocity = GetVelocity(force, direction);
            return startingPos + velocity * t + (Vector3)(0.5f * Physics2D.gravity * t * t);
        }

        public override Vector2 CalculateTrajectoryVelocity(Vector2 origin, Vector2 target, float timeToReachTarget)
        {
            // timeToReachTarget must be nonzero, since both components divide by it.
            float velocityX = (target.x - origin.x) / timeToReachTarget;
            // Solves target.y = origin.y + vy*t + g*t²/2 for vy using the same Physics2D gravity
            // as GetPositionInPath.
            float velocityY = ((target.y - origin.y) - 0.5f * Physics2D.gravity.y * timeToReachTarget * timeToReachTarget) / timeToReachTarget;
            return new Vector2(velocityX, velocityY);
        }
    }
}
