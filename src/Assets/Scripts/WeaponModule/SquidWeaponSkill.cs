/*
 * A two-stage skill. On activation it spawns one pooled second projectile at the tracked
 * projectile's position, with the skill's Damage and the first projectile's velocity times Power.
 * It also triggers the referenced PassiveReleasePiecesWeaponSkill on whatever projectile that
 * skill tracks, then tracks the new projectile instead. A body-part, ground or border hit by the
 * tracked projectile, or by the spawned one, reports a WeaponSkillCompleteMessage and clears the
 * reference. The skill listens on MessagesManager from Awake until OnDestroy.
 */
using Assets.Scripts.Events;
using Assets.Scripts.Utils.MessagesSystem;
using Scripts.UI.Options;
using UnityEngine;

namespace Assets.Scripts.WeaponModule
{
    public class SquidWeaponSkill : BaseWeaponSkill, IMessageListener
    {
        [SerializeField] private bool _isUsable = default;
        /// <summary>
        /// Triggered from Active, so the split happens at the same moment the second shot is fired.
        /// </summary>
        [SerializeField] private PassiveReleasePiecesWeaponSkill _passiveReleasePiecesWeaponSkill;
        
        public float Power = 5.0f;
        [SerializeField] public GameObject _piecePrefab;
        
        public override GameObject ActiveProjectile { get; set; }
        public override float Damage { get; set; }
        public override bool IsActive { get; set; }
        public override bool CanActive { get; set; }
        public override bool IsUsable
        {
            get => _isUsable;
            set => _isUsable = value;
        }

        [Header("Effects")]
        [SerializeField] private string _activateSFX;

        
        /// <summary>
        /// Only the most recent spawned projectile; each activation overwrites it.
        /// </summary>
        private Transform _pieceTransform;
        public LayerMask LayerMask;

        private void Awake()
        {
            IsActive = false;
            CanActive = true;
            Listen();
        }

        private void OnBodyPartHit(BodyPartHitMessage bodyPartHitMessage)
        {
            // First check: a hit by the currently tracked object, whether the original or the
            // spawned projectile.
            if (ActiveProjectile != null && ActiveProjectile == bodyPartHitMessage.ProjectileController.gameObject)
            {
                MessagesManager.SendMessage(new WeaponSkillCompleteMessage(this));
                ActiveProjectile = default;
            }
            
            // Second check: a hit by the spawned projectile while something else is tracked. If
            // the first check already fired, the reference is null here, so each hit sends at most
            // one message.
            if(ActiveProjectile == null || bodyPartHitMessage.ProjectileController.transform != _pieceTransform) return;
            
            MessagesManager.SendMessage(new WeaponSkillCompleteMessage(this));
            ActiveProjectile = default;
        }

        private void OnGroundHit(GroundHitMessage groundHitMessage)
        {
            if (ActiveProjectile != null && ActiveProjectile == groundHitMessage.ProjectileController.gameObject)
            {
                MessagesManager.SendMessage(new WeaponSkillCompleteMessage(this));
                ActiveProjectile = default;
            }
            
            if(ActiveProjectile == null || groundHitMessage.ProjectileController.transform != _pieceTransform) return;
            
            MessagesManager.SendMessage(new WeaponSkillCompleteMessage(this));
            ActiveProjectile = default;
        }

        private void OnBorderHit(BorderHitMessage borderHitMessage)
        {
            // Same two-step matching as the body-part and ground handlers; only this skill also
            // listens for border hits.
            if (ActiveProjectile != null && ActiveProjectile == borderHitMessage.ProjectileController.gameObject)
            {
                MessagesManager.SendMessage(new WeaponSkillCompleteMessage(this));
                ActiveProjectile = default;
            }

            if (ActiveProjectile == null || borderHitMessage.ProjectileController.transform != _pieceTransform)
                return;

            MessagesManager.SendMessage(new WeaponSkillCompleteMessage(this));
            ActiveProjectile = default;
        }
        
        public override void Active()
        {
            // Fires once a flight: while the skill follows its own second shot a press does nothing.
            if (ActiveProjectile == null || !CanActive || IsActive || ActiveProjectile.transform == _pieceTransform) return;

            var projectilePosition = ActiveProjectile.transform.position;
            // Pooled spawn at the current projectile's position with identity rotation.
            _pieceTransform = QuickPool.PoolsManager.Spawn(_piecePrefab, projectilePosition, Quaternion.identity).transform;

            // Registered with the scene's GameItemsManager, which is looked up on every
            // activation.
            FindObjectOfType<GameItemsManager>().RegisterItem(_pieceTransform.gameObject);

            var pieceRb = _pieceTransform.GetComponent<Rigidbody2D>();

            _pieceTransform.GetComponent<ProjectileController>().Damage = Damage;
            // Child 0's SpriteRenderer is enabled and the body simulated, so the spawned
            // projectile becomes visible and moves.
            _pieceTransform.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
            pieceRb.simulated = true;
            // E.g. velocity (4, 2) with Power 5 gives (20, 10).
            pieceRb.velocity = ActiveProjectile.GetComponent<Rigidbody2D>().velocity * Power;
            _passiveReleasePiecesWeaponSkill.Active();
            
            if (!string.IsNullOrEmpty(_activateSFX))
            {
                AudioController.Instance.SoundsManager.PlayOnce(_activateSFX, true);
            }

            // From here the spawned projectile is tracked, so the guard above blocks further
            // presses and its hits end the skill.
            ActiveProjectile = _pieceTransform.gameObject;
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

            var groundHitMessage= parameter as GroundHitMessage;
            if (groundHitMessage!= null)
            {
                OnGroundHit(groundHitMessage);
            }

            var borderHitMessage= parameter as BorderHitMessage;
            if (borderHitMessage!= null)
            {
                OnBorderHit(borderHitMessage);
            }
        }

        public void StopListening() => MessagesManager.StopListening(this);

        #endregion
    }
}
