/*
 * Launches a projectile with a fixed velocity and a one-time spin. Path prediction and aiming use
 * the same gravity-only formulas as the plain mover and take no account of the spin. Deactivate
 * only clears the Activated flag.
 */
using UnityEngine;

namespace Assets.Scripts.WeaponModule
{
    public class SimpleMoverWithRotation : BaseMover
    {
        [SerializeField] private float _rotationForce = 100f;
        /// <summary>
        /// Scales only the launch torque; the velocity is not multiplied by it.
        /// </summary>
        [SerializeField] private float _moveSpeedMultiplier = 1f;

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
            // The torque sign opposes the horizontal direction: with _rotationForce 100 and
            // multiplier 1, direction.x = -0.5 gives torque +100. Mathf.Sign returns 1 for zero.
            // ForceMode2D.Force is applied in this single call only.
            _projectileRigidbody2D.AddTorque(-_rotationForce * Mathf.Sign(direction.x) * _moveSpeedMultiplier, ForceMode2D.Force);
            _projectileRigidbody2D.velocity = GetVelocity(force, direction);
            _isActive = true;
        }

        public override Vector2 GetVelocity(float force, Vector2 direction)
        {
            return direction * force;
        }

        public override Vector2 GetPositionInPath(float force, Vector2 direction, Vector3 startingPos, float targetTime)
        {
            float t = targetTime;
            Vector3 velocity = GetVelocity(force, direction);
            // Example: velocity (4,2) and t = 0.5 from the origin give (2, -0.226) with gravity
            // -9.81.
            return startingPos + velocity * t + (Vector3)(0.5f * Physics2D.gravity * t * t);
        }

        public override Vector2 CalculateTrajectoryVelocity(Vector2 origin, Vector2 target, float timeToReachTarget)
        {
            // Example: origin (0,0), target (10,0) and t = 2 give vx = 5 and vy = (0 + 0.5 × 9.81
            // × 4) / 2 = 9.81.
            float velocityX = (target.x - origin.x) / timeToReachTarget;
            // Uses the same Physics2D gravity as the prediction above.
            float velocityY = ((target.y - origin.y) - 0.5f * Physics2D.gravity.y * timeToReachTarget * timeToReachTarget) / timeToReachTarget;

            return new Vector2(velocityX, velocityY);
        }
    }
}
