/*
 * Drives one thrown projectile from launch to impact. Activate and Deactivate switch its
 * Rigidbody2D simulation and particle effects, and Deactivate also stops the attached BaseMover.
 * ProjectilePart components on its colliders forward contacts to TriggerEnter, which sorts them by
 * layer or tag. Ground and border contacts are always handled, while character, bird and fruit
 * contacts are handled only while _canHit is set. Each outcome is announced on the message bus.
 * Destroy spawns an optional death effect, deactivates the projectile and unregisters it from
 * GameItemsManager.
 */
using Assets.Scripts.Events;
using Assets.Scripts.Utils.MessagesSystem;
using Assets.Scripts.WeaponModule.Interfaces;
using BirdsModule;
using FruitsModule;
using QuickPool;
using UnityEngine;

namespace Assets.Scripts.WeaponModule
{
    public class ProjectileController : MonoBehaviour
    {
        [SerializeField] private GameObject OnHitPrefab;
        [SerializeField] private GameObject OnDeathPrefab;
        [SerializeField] private Transform _onDeathPrefabSpawnOffset;
        [SerializeField] private Transform _visualRoot;
        [SerializeField] private float _stuckDepth;
        [SerializeField] private WeaponDamageMultiplier _damageMulpilier;
        /// <summary>
        /// Damage and HitForce are set from code and hidden in the inspector. CardWeaponSkill, for
        /// example, assigns Damage to each piece.
        /// </summary>
        [HideInInspector] public float Damage;
        [HideInInspector] public float HitForce;
        public bool WeaponIsSharp = true;

        /// <summary>
        /// Marks a piece spawned by a split skill. Such a projectile stays visible on Start and
        /// sends a PieceHitMessage on ground, border, character and bird contacts.
        /// </summary>
        public bool IsSecondaryProjectile;
        public bool HideWhenHitCharacter;
        public bool StuckWhenHitGround;
        public bool StuckWhenHitCharacter;
        public bool StuckWithHeadPart;

        [SerializeField] private System.Collections.Generic.List<GameObject> _particleEffects;

        [Header("Effects")]
        [SerializeField] private string _hitGroundSFX;
        [SerializeField] private string _hitBodySFX;

        private Rigidbody2D _rigidbody2D;
        /// <summary>
        /// Holder that projectiles stuck in the ground are re-parented to. An object tagged
        /// GroundProjectilesParent must exist when Awake runs, or reading .transform fails.
        /// </summary>
        private Transform _groundProjectilesParent;
        /// <summary>
        /// Gate for character, bird and fruit contacts. It is cleared after the first character or
        /// bird hit, on a border contact, when the projectile sticks in the ground, and once a
        /// grounded projectile slows below 0.5.
        /// </summary>
        private bool _canHit;
        /// <summary>
        /// Cleared when the projectile hides on a character hit, so a later Destroy spawns no death
        /// effect until Activate sets it again.
        /// </summary>
        private bool _canSpawnOnDeathItems = true;
        private BaseMover _mover;

        private bool _hitGround;
        /// <summary>
        /// Direct children captured in Start. EnableVisuals toggles only these, so calls made
        /// before Start do nothing and children added later are not affected.
        /// </summary>
        Transform[] _childs;
        public bool HitGround { get => _hitGround; }

        private void Awake()
        {
            _canHit = true;
            _rigidbody2D = GetComponent<Rigidbody2D>();
            _groundProjectilesParent = GameObject.FindGameObjectWithTag("GroundProjectilesParent").transform;
        }

        private void Start()
        {
            _mover = GetComponent<BaseMover>();

            _childs = new Transform[transform.childCount];
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform tr = transform.GetChild(i);
                if (tr != null)
                {
                    _childs[i] = tr.transform;
                }
            }

            // Primary projectiles start hidden. Secondary pieces keep their visuals, since the
            // spawning skill shows them right away.
            if (!IsSecondaryProjectile)
            {
                EnableVisuals(false);
            }

            SetActiveEffects(false);
        }

        /// <summary>
        /// Once on the ground, a projectile that slows below 0.5 units per second stops counting
        /// hits. For example, one still sliding at 0.3 can no longer damage a character it touches.
        /// </summary>
        private void FixedUpdate()
        {
            if (_hitGround)
            {
                if (_rigidbody2D.velocity.magnitude < 0.5f)
                {
                    _canHit = false;
                }
            }
        }

        /// <summary>
        /// Tilts only the visual root around X and leaves the physics body's rotation unchanged.
        /// </summary>
        public void RotateX(float rotation)
        {
            if (_visualRoot != null)
            {
                _visualRoot.transform.localEulerAngles = new Vector3(rotation, 0.0f, 0.0f);
            }
        }

        public void SetActiveEffects(bool active)
        {
            if (_particleEffects != null)
            {
                for (int i = 0; i < _particleEffects.Count; i++)
                {
                    _particleEffects[i].SetActive(active);
                }
            }
        }

        public void EnableVisuals(bool enable)
        {
            if (_childs != null && _childs.Length > 0)
            {
                for (int i = 0; i < _childs.Length; i++)
                {
                    if (_childs[i] != null)
                    {
                        _childs[i].gameObject.SetActive(enable);
                    }
                }
            }
        }

        public void OnDespawn()
        {
            Deactivate();
        }

        /// <summary>
        /// Resets only the hit state and leaves physics alone; Activate performs the fuller reset
        /// before a launch.
        /// </summary>
        public void OnSpawn()
        {
            _canHit = true;
            _hitGround = false;
        }

        /// <summary>
        /// Restores every flag a previous flight may have cleared: hit ability, the grounded state,
        /// physics and the death-effect permission.
        /// </summary>
        public void Activate()
        {
            _canHit = true;
            _hitGround = false;
            _rigidbody2D.simulated = true;
            _canSpawnOnDeathItems = true;
            SetActiveEffects(true);
        }

        /// <summary>
        /// Stops simulation, clears velocity and effects, and marks the mover inactive. Transform
        /// and parent are left as they are, so a stuck projectile stays in place.
        /// </summary>
        public void Deactivate()
        {
            _rigidbody2D.simulated = false;
            _rigidbody2D.velocity = Vector3.zero;
            SetActiveEffects(false);
            
            if (_mover != null)
            {
                _mover.Deactivate();
            }
        }

        /// <summary>
        /// withoutDeathEffect skips the death prefab, which also requires _canSpawnOnDeathItems.
        /// Both paths deactivate and unregister the projectile.
        /// </summary>
        public void Destroy(bool withoutDeathEffect = false)
        {
            if (!withoutDeathEffect)
            {
                if (_canSpawnOnDeathItems)
                {
                    if (OnDeathPrefab != null)
                    {
                        // Spawns at the offset transform if one is assigned, and at the projectile
                        // otherwise.
                        Vector3 spawnPos = (_onDeathPrefabSpawnOffset == null) ? transform.position: _onDeathPrefabSpawnOffset.position;
                        GameObject spawnedOnDeathAnimation = QuickPool.PoolsManager.Spawn(OnDeathPrefab, spawnPos, Quaternion.identity);
                        GameItemsManager gameItemsManager = FindObjectOfType<GameItemsManager>();

                        if (spawnedOnDeathAnimation != null)
                        {
                            IWeaponResidualEffect weaponResidualEffect = spawnedOnDeathAnimation.GetComponent<IWeaponResidualEffect>();
                            // A residual effect on the spawned prefab runs immediately after
                            // spawn.
                            if (weaponResidualEffect != null)
                                weaponResidualEffect.ExecuteEffect();
                        }

                        gameItemsManager.RegisterItem(spawnedOnDeathAnimation);
                    }
                }
            }

            Deactivate();
            // Unregisters the object but does not despawn or disable it.
            FindObjectOfType<GameItemsManager>().UnregisterItem(this.gameObject);
        }

        /// <summary>
        /// Called by a ProjectilePart that passes itself. Sharpness, sticking and hiding are read
        /// from that part's flags, not from this controller's fields of the same names, so
        /// colliders of one projectile can behave differently.
        /// </summary>
        public void TriggerEnter(Collider2D triggeredCollider, ProjectilePart projectileCollider = null)
        {
            if (triggeredCollider.gameObject.layer == LayerMask.NameToLayer("Ground"))
            {
                MessagesManager.SendMessage(new GroundHitMessage(this));

                if (_mover != null)
                {
                    _mover.Deactivate();
                }

                // The ground sound plays only within 10 units of the game camera; the body-hit
                // sound below uses the same limit.
                if (!string.IsNullOrEmpty(_hitGroundSFX) && Vector2.Distance(CameraModule.GameCamera.Instance.transform.position, transform.position) < 10f)
                {
                    global::Scripts.UI.Options.AudioController.Instance.SoundsManager.PlayOnce(_hitGroundSFX, true);
                }

                // A part that is sharp or flagged to stick embeds: physics stops, the projectile
                // moves _stuckDepth along its own local right axis, and it is parented to the
                // ground holder.
                if (projectileCollider.WeaponIsSharp || projectileCollider.StuckWhenHitGround)
                {
                    Deactivate();
                    transform.Translate(_stuckDepth * Vector2.right);
                    transform.SetParent(_groundProjectilesParent);
                    _canHit = false;
                }

                // Lets FixedUpdate disable hits once a bouncing, non-stuck projectile slows down.
                _hitGround = true;

                // A piece reports its landing to the split skill and, unless the part sticks, is
                // destroyed with its death effect.
                if (IsSecondaryProjectile)
                {
                    MessagesManager.SendMessage(new PieceHitMessage(this));
                    if (!projectileCollider.StuckWhenHitGround)
                        Destroy();
                    _canHit = false;
                }
            }

            // A border contact removes the projectile from play: it is deactivated and
            // unregistered with no death effect.
            if (triggeredCollider.gameObject.layer == LayerMask.NameToLayer("Border"))
            {
                MessagesManager.SendMessage(new BorderHitMessage(this));
                if (IsSecondaryProjectile)
                {
                    MessagesManager.SendMessage(new PieceHitMessage(this));
                }
                Deactivate();
                FindObjectOfType<GameItemsManager>().UnregisterItem(transform.gameObject);
                _canHit = false;
            }

            // Ground and border have been handled regardless of the gate; everything after this
            // needs a projectile that can still hit.
            if (!_canHit)
            {
                return;
            }

            if (triggeredCollider.gameObject.layer == LayerMask.NameToLayer("Character"))
            {
                // Only colliders that carry a BodyPartController count as a character hit.
                var bodyPart = triggeredCollider.gameObject.GetComponent<BodyPartController>();

                if (bodyPart != null)
                {
                    if (OnHitPrefab != null)
                    {
                        var hitParticle = QuickPool.PoolsManager.Spawn(OnHitPrefab, transform.position, Quaternion.identity);

                        if (bodyPart != null)
                        {
                            // Attaching the effect to the body part makes it follow that part.
                            hitParticle.transform.SetParent(bodyPart.transform);
                            hitParticle.transform.localPosition = Vector3.zero;
                        }

                        if(hitParticle != null)
                        {
                            IWeaponResidualEffect weaponResidualEffect = hitParticle.GetComponent<IWeaponResidualEffect>();
                            if (weaponResidualEffect != null)
                                weaponResidualEffect.ExecuteEffect();
                            FindObjectOfType<GameItemsManager>().RegisterItem(hitParticle);
                        }
                    }

                    // Hiding suppresses the death effect and unregisters the projectile, but the
                    // steps below still run, so the hit message is still sent.
                    if(projectileCollider.HideWhenHitCharacter)
                    {
                        _canSpawnOnDeathItems = false;
                        Destroy(true);
                    }

                    // Sticks only when the part is both sharp and flagged for characters, whereas
                    // on ground either flag is enough. Parenting to the hit collider makes the
                    // projectile move with the body part.
                    if (projectileCollider.WeaponIsSharp && projectileCollider.StuckWhenHitCharacter)
                    {
                        Deactivate();
                        transform.Translate(_stuckDepth * Vector2.right);
                        transform.SetParent(triggeredCollider.transform);
                    }

                    if (IsSecondaryProjectile)
                    {
                        MessagesManager.SendMessage(new PieceHitMessage(this));
                    }

                    // Skills compare this message's controller transform with their
                    // ActiveProjectile to recognise their own throw.
                    MessagesManager.SendMessage(new BodyPartHitMessage(triggeredCollider.transform.root, bodyPart, triggeredCollider.transform, this, Vector3.zero));

                    if (!string.IsNullOrEmpty(_hitBodySFX) && Vector2.Distance(CameraModule.GameCamera.Instance.transform.position, transform.position) < 10f)
                    {
                        global::Scripts.UI.Options.AudioController.Instance.SoundsManager.PlayOnce(_hitBodySFX, true);
                    }

                    // Allows one character hit per activation.
                    _canHit = false;
                }
            }

            if (triggeredCollider.CompareTag("Bird"))
            {
                // Bonuses are read from the BirdController. The projectile then stops and vanishes
                // without a death effect.
                BirdController bird = triggeredCollider.GetComponent<BirdController>();
                if (IsSecondaryProjectile)
                {
                    MessagesManager.SendMessage(new PieceHitMessage(this));
                }
                MessagesManager.SendMessage(new AddMoneyMessage(bird.CurrentMoneyBonus));
                MessagesManager.SendMessage(new AddTimeMessage(bird.CurrentTimeBonus));
                MessagesManager.SendMessage(new AddPointsMessage(bird.CurrentPointsBonus));
                MessagesManager.SendMessage(new BirdHitMessage(bird, this));
                _canHit = false;
                _rigidbody2D.velocity = Vector2.zero;
                Destroy(true);
            }

            // Fruit hits leave _canHit unchanged, so one throw can collect several fruits and
            // still hit a character afterwards; a piece flies on, so it reports no piece hit here.
            if (triggeredCollider.CompareTag("Fruit"))
            {
                FruitController fruitController = triggeredCollider.GetComponent<FruitController>();
                MessagesManager.SendMessage(new AddMoneyMessage(fruitController.CurrentMoneyBonus));
                MessagesManager.SendMessage(new FruitHitMessage(fruitController, this));
            }

        }

        /// <summary>
        /// Editor aid that marks the death-effect spawn point when the object is selected.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.cyan;
            if (OnDeathPrefab != null)
            {
                if (_onDeathPrefabSpawnOffset != null)
                {
                    Gizmos.DrawWireSphere(_onDeathPrefabSpawnOffset.position, 0.5f);
                }
            }
        }
    }
}
