/*
 * A skill that, on activation while a projectile is tracked, sends that projectile level at a
 * fixed horizontal speed with gravity off. After _activeTime seconds it restores gravity, destroys
 * the projectile and reports a WeaponSkillCompleteMessage. The skill listens on MessagesManager
 * from Awake until OnDestroy. A body-part or ground hit by the tracked projectile also reports
 * completion and drops the reference, which turns the pending delayed destroy into a no-op.
 * ActiveProjectile is only ever cleared here, so something outside this class must assign it
 * before Active does anything.
 */
using System.Collections;
using Assets.Scripts.Events;
using Assets.Scripts.Utils.MessagesSystem;
using Scripts.UI.Options;
using UnityEngine;

namespace Assets.Scripts.WeaponModule
{
    public class PacManWeaponSkill : BaseWeaponSkill, IMessageListener
    {
        [SerializeField] private bool _isUsable = default;
        /// <summary>
        /// Seconds the level flight lasts before Dectivate runs.
        /// </summary>
        [SerializeField] public float _activeTime;
        public float Speed = 5.0f;
        
        public override float Damage { get; set; }
        public override GameObject ActiveProjectile { get; set; }
        public override bool IsActive { get; set; }
        public override bool CanActive { get; set; }
        public override bool IsUsable
        {
            get => _isUsable;
            set => _isUsable = value;
        }
        
        [Header("Effects")]
        [SerializeField] private string _activateSFX;
        
        private void Awake()
        {
            IsActive = false;
            CanActive = true;
            Listen();
        }
        
        private void OnBodyPartHit(BodyPartHitMessage bodyPartHitMessage)
        {
            // Messages are matched by transform, so hits reported for any other projectile are
            // ignored.
            if(ActiveProjectile == null || bodyPartHitMessage.ProjectileController.transform != ActiveProjectile.transform) return;
            
            MessagesManager.SendMessage(new WeaponSkillCompleteMessage(this));
            
            // Clearing the reference makes later hits and the delayed Dectivate skip this
            // projectile.
            ActiveProjectile = default;
        }

        private void OnGroundHit(GroundHitMessage groundHitMessage)
        {
            if(ActiveProjectile == null || groundHitMessage.ProjectileController.transform != ActiveProjectile.transform) return;
            
            MessagesManager.SendMessage(new WeaponSkillCompleteMessage(this));
            ActiveProjectile = default;
            
        }

        public override void Active()
        {
            // Requires a tracked projectile, CanActive set and IsActive clear.
            if (ActiveProjectile == null || !CanActive || IsActive) return;
            
            if (!string.IsNullOrEmpty(_activateSFX))
            {
                AudioController.Instance.SoundsManager.PlayOnce(_activateSFX, true);
            }

            var rigidBody = ActiveProjectile.GetComponent<Rigidbody2D>();
            // Mathf.Sign keeps the horizontal heading and drops vertical motion: with Speed 5,
            // velocity (-3, 2) becomes (-5, 0); an x of 0 counts as positive and goes right.
            rigidBody.velocity = new Vector2(Speed * Mathf.Sign(rigidBody.velocity.x), 0);
            rigidBody.angularVelocity = 0;
            // With vertical velocity 0, Atan2 yields 0° or 180°, so the projectile faces its
            // direction of travel.
            rigidBody.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(rigidBody.velocity.y, rigidBody.velocity.x) * Mathf.Rad2Deg);
            // Gravity stays off until Dectivate sets it back to 1.
            rigidBody.gravityScale = 0;

            // Each successful call starts its own timer holding this rigidbody.
            StartCoroutine(DeactivateWithDelay(rigidBody));
        }

        private IEnumerator DeactivateWithDelay(Rigidbody2D rigidbody2D)
        {
            yield return new WaitForSeconds(_activeTime);
            Dectivate(rigidbody2D);
        }

        void Dectivate(Rigidbody2D rigidbody2D)
        {
            // Gravity is restored even when a hit already cleared the reference; the destroy and
            // the message below run only if a projectile is still tracked.
            rigidbody2D.gravityScale = 1;
            if (ActiveProjectile != null)
            {
                ActiveProjectile.GetComponent<ProjectileController>().Destroy(true);
                MessagesManager.SendMessage(new WeaponSkillCompleteMessage(this));
                ActiveProjectile = default;
            }
        }

        void OnDestroy()
        {
            StopListening();
        }
        
        #region IMessageListener implementation

        public void Listen() => MessagesManager.StartListening(this);
        public void OnMessage(IMessageParameter parameter)
        {

            // The two type checks are independent, and each handler filters by the tracked
            // projectile.
            var bodyPartHitMessage = parameter as BodyPartHitMessage;
            if (bodyPartHitMessage != null)
            {
                OnBodyPartHit(bodyPartHitMessage);
            }

            var groundHitMessage = parameter as GroundHitMessage;
            if (groundHitMessage != null)
            {
                OnGroundHit(groundHitMessage);
            }

        }

        public void StopListening() => MessagesManager.StopListening(this);

        #endregion
    }
}
