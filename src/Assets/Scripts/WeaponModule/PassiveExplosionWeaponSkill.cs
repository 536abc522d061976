/*
 * Explodes the tracked projectile when it hits a body part or the ground, or when Active is called
 * directly. The explosion looks for colliders within Radius on LayerMask and sends a single
 * BodyPartHitMessage for the first body part it finds, with a fixed override damage of 5. It then
 * plays the sound, destroys the projectile and reports a WeaponSkillCompleteMessage. The skill
 * listens on MessagesManager from Awake until OnDestroy.
 */
using UnityEngine;
using Assets.Scripts.Events;
using Assets.Scripts.Utils.MessagesSystem;
using Scripts.UI.Options;

namespace Assets.Scripts.WeaponModule
{
    public class PassiveExplosionWeaponSkill : BaseWeaponSkill, IMessageListener
    {
        [SerializeField] private bool _isUsable = default;
        
        public override GameObject ActiveProjectile { get; set; }
        public override float Damage { get; set; }
        public override bool IsActive { get; set; }
        public override bool CanActive { get; set; }

        public override bool IsUsable
        {
            get => _isUsable;
            set => _isUsable = value;
        }
        
        public LayerMask LayerMask;
        public float Power = 5.0f;
        /// <summary>
        /// World-unit radius of the overlap search; it is also drawn as a gizmo.
        /// </summary>
        public float Radius = 5.0f;
        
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
            if(ActiveProjectile == null || bodyPartHitMessage.ProjectileController.transform != ActiveProjectile.transform) return;
            
            Active();
        }

        private void OnGroundHit(GroundHitMessage groundHitMessage)
        {
            if(ActiveProjectile == null || groundHitMessage.ProjectileController.transform != ActiveProjectile.transform) return;
            
            Active();
        }

        /// <summary>
        /// Explode
        /// </summary>
        public override void Active()
        {
            // IsActive is set for the duration of the explosion. The message sent below carries
            // this same projectile, so if it reaches OnBodyPartHit before Active returns, that
            // re-entrant call stops here.
            if (ActiveProjectile == null || !CanActive || IsActive) return;

            IsActive = true;     

            // Returns every collider on the chosen layers that touches the circle around the
            // projectile.
            var cols = Physics2D.OverlapCircleAll (ActiveProjectile.transform.position, Radius, LayerMask);
            BodyPartController bodyPart = null;
            foreach (Collider2D col in cols) 
            {
                // The search starts from the hit collider's root, so a collider on any child of a
                // character finds that character's BodyPartController. The first collider in the
                // array whose root has one wins, so at most one body part is hit per explosion.
                bodyPart = col.transform.root.GetComponentInChildren<BodyPartController>();
                if(bodyPart != null) break;
            }

            if (bodyPart != null)
            {
                // The hit point is the body part's own position, and the fixed override of 5
                // stands in place of this skill's Damage property.
                var message = new BodyPartHitMessage(bodyPart.transform.root, bodyPart, bodyPart.transform,
                    ActiveProjectile.GetComponent<ProjectileController>(), bodyPart.transform.position)
                {
                    IsDisabledBodyPartsDamage = true,
                    OverrideDamageValue = 5.0f
                };
                
                MessagesManager.SendMessage(message);
            }

            if (!string.IsNullOrEmpty(_activateSFX))
            {
                AudioController.Instance.SoundsManager.PlayOnce(_activateSFX, true);
            }

            // Destroyed only after the message is built, because the message needs the
            // projectile's ProjectileController.
            ActiveProjectile.GetComponent<ProjectileController>().Destroy(false);
            ActiveProjectile = default;
                
            // The skill is reset to idle and the reference cleared before the completion message,
            // so listeners reacting to it find the skill free.
            IsActive = false;
            
            MessagesManager.SendMessage(new WeaponSkillCompleteMessage(this));
        }
        
        private void OnDrawGizmos()
        {
            // Draws the blast radius around the tracked projectile, only in play mode.
            if (Application.isPlaying && ActiveProjectile != null)
            {
                Gizmos.DrawWireSphere(ActiveProjectile.transform.position, Radius);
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
