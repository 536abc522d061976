/*
 * Gives a thrown projectile a one-shot area hit: while a projectile is assigned, Active searches a
 * circle around it and reports a hit on the first body part it finds. The skill listens on the
 * message bus from Awake until OnDestroy. A ground or body-part hit message about its own
 * projectile clears ActiveProjectile, so a projectile that has already landed can no longer be
 * triggered. After triggering, Active announces completion and resets its state within the same
 * call.
 */
using Assets.Scripts.Events;
using Assets.Scripts.Utils.MessagesSystem;
using Scripts.UI.Options;
using UnityEngine;

namespace Assets.Scripts.WeaponModule
{
    public class BombWeaponSkill : BaseWeaponSkill, IMessageListener
    {
        /// <summary>
        /// Backing field that lets IsUsable be set in the inspector.
        /// </summary>
        [SerializeField] private bool _isUsable;

        public LayerMask LayerMask;
        public float Power = 5f;
        /// <summary>
        /// Radius in world units of the overlap circle searched by Active and drawn by
        /// OnDrawGizmos.
        /// </summary>
        public float Radius = 5f;

        [Header("Effects")]
        [SerializeField] private string _activateSFX;

        public override GameObject ActiveProjectile { get; set; }
        public override float Damage { get; set; }
        public override bool IsActive { get; set; }
        public override bool CanActive { get; set; }
        public override bool IsUsable { get => _isUsable; set => _isUsable = value; }

        private void Awake()
        {
            IsActive = false;
            CanActive = true;
            Listen();
        }

        /// <summary>
        /// Matches by transform, so hits by other projectiles are ignored. This handler only drops
        /// the reference and sends no completion message.
        /// </summary>
        private void OnBodyPartHit(BodyPartHitMessage bodyPartHitMessage)
        {
            if (ActiveProjectile == null || 
                bodyPartHitMessage.ProjectileController.transform != ActiveProjectile.transform)
            {
                return;
            }

            ActiveProjectile = null;
        }

        private void OnGroundHit(GroundHitMessage groundHitMessage)
        {
            if (ActiveProjectile == null || 
                groundHitMessage.ProjectileController.transform != ActiveProjectile.transform)
            {
                return;
            }

            ActiveProjectile = null;
        }

        /// <summary>
        /// Returns without effect when no projectile is assigned, when CanActive is false, or when
        /// a trigger is already in progress.
        /// </summary>
        public override void Active()
        {
            if (ActiveProjectile == null ||
                CanActive == false ||
                IsActive == true)
            {
                return;
            }

            IsActive = true;
            Debug.Log("Activate");

            // Only colliders on the layers included in LayerMask are returned. The circle is
            // centred on the projectile's current position.
            Collider2D[] candidates = Physics2D.OverlapCircleAll(ActiveProjectile.transform.position, Radius, LayerMask);
            BodyPartController bodyPart = null;

            foreach (Collider2D candidate in candidates)
            {
                // Searches from each collider's root, so any collider of a character leads to one
                // of its body parts. The loop stops at the first match, so at most one hit message
                // goes out even with several characters in range.
                bodyPart = candidate.transform.root.GetComponentInChildren<BodyPartController>();
                if (bodyPart != null)
                {
                    break;
                }
            }

            if (bodyPart != null)
            {
                // Reuses the BodyPartHitMessage that a direct strike sends, but flags
                // IsDisabledBodyPartsDamage and passes a fixed override damage instead of the
                // skill's Damage.
                MessagesManager.SendMessage(new BodyPartHitMessage(bodyPart.transform.root, bodyPart, bodyPart.transform, ActiveProjectile.GetComponent<ProjectileController>(), bodyPart.transform.position) { IsDisabledBodyPartsDamage = true, OverrideDamageValue = 5.0f });
            }

            if (!string.IsNullOrEmpty(_activateSFX))
            {
                AudioController.Instance.SoundsManager.PlayOnce(_activateSFX, true);
            }

            // IsActive is reset at the end, so the flag only blocks re-entry during this call. The
            // cleared ActiveProjectile is what stops a second trigger for the same throw.
            MessagesManager.SendMessage(new WeaponSkillCompleteMessage(this));
            ActiveProjectile = null;
            IsActive = false;
        }

        /// <summary>
        /// Editor aid that draws the search radius around the live projectile, in play mode only.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (Application.isPlaying && ActiveProjectile != null)
            {
                Gizmos.DrawWireSphere(ActiveProjectile.transform.position, Radius);
            }
        }

        private void OnDestroy()
        {
            StopListening();
        }

        public void Listen()
        {
            MessagesManager.StartListening(this);
        }

        /// <summary>
        /// Receives every message delivered to this listener. Only the two hit types are handled,
        /// and anything else is ignored.
        /// </summary>
        public void OnMessage(IMessageParameter parameter)
        {
            BodyPartHitMessage bodyPartHitMessage = parameter as BodyPartHitMessage;
            if (bodyPartHitMessage != null)
            {
                OnBodyPartHit(bodyPartHitMessage);
            }

            GroundHitMessage groundHitMessage = parameter as GroundHitMessage;
            if (groundHitMessage != null)
            {
                OnGroundHit(groundHitMessage);
            }
        }

        public void StopListening()
        {
            MessagesManager.StopListening(this);
        }
   }
}
