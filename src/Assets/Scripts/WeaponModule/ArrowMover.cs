/*
 * Moves a projectile as a plain ballistic body under Unity's 2D physics and keeps it pointed along
 * its flight. BeginMove turns the rigidbody's simulation on, sets its velocity to direction times
 * force and plays an optional sound. While the mover is active, FixedUpdate then turns the body's
 * z angle to follow its velocity. GetPositionInPath and CalculateTrajectoryVelocity use the same
 * constant-gravity motion to predict points and to solve for a launch velocity.
 */
using UnityEngine;
using Scripts.UI.Options;

namespace Assets.Scripts.WeaponModule
{
    public class ArrowMover : BaseMover
    {
        [Header("Effects")]
        [SerializeField]
        private string _moveSFX;

        /// <summary>
        /// Starts true; Deactivate clears it and BeginMove sets it again, and FixedUpdate does
        /// nothing while it is false.
        /// </summary>
        private bool _isActive = true;
        private Rigidbody2D _projectileRigidbody2D;

        public override bool Activated
        {
            get
            {
                return _isActive;
            }
        }

        public override void Deactivate()
        {
            _isActive = false;
        }

        public override void BeginMove(Rigidbody2D rigidbody2D, float force, Vector2 direction)
        {
            _isActive = true;
            _projectileRigidbody2D = rigidbody2D;
            _projectileRigidbody2D.simulated = true;
            _projectileRigidbody2D.velocity = GetVelocity(force, direction);

            if(!string.IsNullOrEmpty(_moveSFX))
                AudioController.Instance.SoundsManager.PlayOnce(_moveSFX, true);
        }
      
        public override Vector2 GetVelocity(float force, Vector2 direction)
        {
           return direction * force;
        }
      
        private void FixedUpdate()
        {
            if(!_isActive)
            {
                return;
            }

            // Skipped at rest because Atan2(0, 0) is 0, which would snap the arrow flat.
            if (_projectileRigidbody2D != null && _projectileRigidbody2D.velocity != Vector2.zero)
            {
                Vector2 velocity = _projectileRigidbody2D.velocity;
                // For example, velocity (1, 1) gives 45 degrees; the x and y angles are kept so
                // only z turns.
                float angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;
                _projectileRigidbody2D.transform.eulerAngles = new Vector3(_projectileRigidbody2D.transform.eulerAngles.x, _projectileRigidbody2D.transform.eulerAngles.y, angle);
            }
        }

        public override Vector2 GetPositionInPath(float force, Vector2 direction, Vector3 startingPos, float targetTime)
        {
            float t = targetTime;   
           
            Vector3 velocity = GetVelocity(force, direction);
            // p = p0 + v t + ½ g t². With force 10, direction (1, 0), t = 1 and gravity (0,
            // -9.81), the point is start + (10, -4.905). Direction is used as given, so a non-unit
            // direction scales the speed.
            return startingPos + velocity * t + (Vector3)(0.5f * Physics2D.gravity * t * t);
        }

        public override Vector2 CalculateTrajectoryVelocity(Vector2 origin, Vector2 target, float timeToReachTarget)
        {
            // Solves the same motion for v. With origin (0, 0), target (10, 0), time 2 and gravity
            // -9.81, vx = 5 and vy = 19.62 / 2 = 9.81. A time of zero gives infinite or NaN
            // components.
            float vx = (target.x - origin.x) / timeToReachTarget;
            float vy = (target.y - origin.y - 0.5f * Physics2D.gravity.y * timeToReachTarget * timeToReachTarget) / timeToReachTarget;
            return new Vector2(vx, vy);
            
        }
    }
}
