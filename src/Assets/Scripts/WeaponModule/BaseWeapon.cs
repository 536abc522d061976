/*
 * Base for a weapon that aims, fires and tracks one pooled projectile per shot, and announces
 * through the message system when the shot is over. A turn runs StartAiming, which spawns a fresh
 * projectile under the subclass's GetProjectileParent and shows the trajectory. Repeated
 * UpdateParameters calls then store force and direction and redraw the trajectory, and Shoot
 * releases the projectile to its mover and starts a timeout. WeaponCompleteMessage is sent when
 * the projectile rests on ground (only without skills), when every skill reports completion, on a
 * border hit, or on timeout. _startShootTime is the shared marker that these paths reset to zero.
 */
using System;
using Assets.Scripts.Events;
using Assets.Scripts.Utils.MessagesSystem;
using QuickPool;
using Scripts.UI.Options;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WeaponModule.Interfaces;

namespace Assets.Scripts.WeaponModule
{
    public abstract class BaseWeapon : MonoBehaviour, IWeapon, IMessageListener
    {
        /// <summary>
        /// Raised last in Shoot, after launch, trajectory hiding and the shot sound.
        /// </summary>
        public event Action OnShootEvent; 

        private bool _showTrajectory = true;
        [SerializeField]
        private GameObject _projectilePrefab;
        [SerializeField]
        private float _maxShootingForce = 10f;
        [SerializeField]
        private float _damage = 25f;
        [SerializeField]
        private List<BaseWeaponSkill> _skills;
        [SerializeField]
        private TrajectoryController _trajectoryController;
        [SerializeField]
        private float _hitForce;
        [SerializeField]
        private float _timeout = 10f;

        /// <summary>
        /// First skill whose IsUsable is true at Awake. It is null when there is none, which makes
        /// HasActiveSkill false and ActivateSkill do nothing.
        /// </summary>
        private BaseWeaponSkill _activeWeaponSkill;

        [Header("Effects")]
        [SerializeField]
        private string _shootSFX;

        /// <summary>
        /// Set in UpdateParameters to the projectile's position plus CalculateOffset; Shoot moves
        /// the projectile here and the trajectory starts here.
        /// </summary>
        private Vector2 _startingPosition;
        /// <summary>
        /// Incremented by completion messages from this weapon's own skills; reset in StartAiming
        /// and once all skills have completed.
        /// </summary>
        private int _completedWeaponsSkillsCount;
        /// <summary>
        /// Time.timeSinceLevelLoad at the last Shoot. Zero once a completion has been sent, and
        /// TimeoutCheck then sends nothing when its loop ends.
        /// </summary>
        private float _startShootTime;
        private float _currentForce;
        private float _currentShootingPercent;
        private Vector2 _direction;
        /// <summary>
        /// Held only between CreateProjectile and Shoot. Shoot nulls it so the next
        /// CreateProjectile won't despawn the launched one, while the rigidbody, mover and
        /// controller fields still refer to it.
        /// </summary>
        private GameObject _currentProjectile;
        private Rigidbody2D _currentProjectileRigidbody2D;
        private BaseMover _currentProjectileMover;
        private ProjectileController _currentProjectileController;
        /// <summary>
        /// Set by Shoot and cleared once the resting-on-ground completion is sent, so that check
        /// fires once per shot.
        /// </summary>
        private bool _broadcastMessage;

        #region Properties

        /// <summary>
        /// Unity's == treats a destroyed component as null, so a destroyed weapon returns null
        /// instead of touching gameObject.
        /// </summary>
        public GameObject GameObject { get { return (this != null) ? gameObject : null; } }

        public GameObject ProjectilePrefab
        {
            get { return _projectilePrefab; }
            set { _projectilePrefab = value; }
        }

        public float MaxShootingForce
        {
            get { return _maxShootingForce; }
            set { _maxShootingForce = value; }
        }

        public float Damage
        {
            get { return _damage; }
            set { _damage = value; }
        }

        public float HitForce
        {
            get { return _hitForce; }
            set { _hitForce = value; }
        }

        public bool HasActiveSkill { get { return GetWeaponSkill() != null; } }

        public GameObject CurrentProjectile
        {
            get { return _currentProjectile; }           
        }
        #endregion

        #region Monobehaviour callbacks

        private void Awake()
        {
            if (_skills != null)
            {
                foreach (BaseWeaponSkill item in _skills)
                {
                    if (item.IsUsable)
                    {
                        _activeWeaponSkill = item;
                        break;
                    }
                }
            }

            // Each skill learns its owner; OnMessage compares against this to accept only
            // completions from this weapon's skills.
            if (_skills != null)
            {
                foreach (BaseWeaponSkill skill in _skills)
                {
                    skill.OwnerWeapon = this;
                }
            }
        }

        private void Start()
        {
            Listen();
            // If exactly one controller exists it is used. Otherwise the loop has no break, so the
            // last one that is not an auto-aim helper wins; with none, the serialized value stays.
            TrajectoryController[] allTrajectoryControllers = FindObjectsOfType<TrajectoryController>();

            if(allTrajectoryControllers.Length == 1)
            {
                _trajectoryController = allTrajectoryControllers[0];
                return;
            }

            for (int i = 0; i < allTrajectoryControllers.Length; i++)
            {
                if (!allTrajectoryControllers[i].IsAutoAimHelper)
                {
                    _trajectoryController = allTrajectoryControllers[i];
                }
            }           
        }

        private void FixedUpdate()
        {
            // The resting check applies only to weapons without skills; with skills, completion
            // comes from skill messages.
            if (_skills == null || _skills.Count == 0)
            {
                if (_currentProjectileRigidbody2D != null && _broadcastMessage)
                {
                    if (Mathf.Abs(_currentProjectileRigidbody2D.velocity.magnitude) < 0.1f && _currentProjectileController.HitGround)
                    {
                        _startShootTime = 0;
                        MessagesManager.SendMessage(new WeaponCompleteMessage(this));
                        _broadcastMessage = false;
                    }
                }
            }
        }
        #endregion

        #region Methods

        private float CalculateHitForce()
        {
            // For example, _hitForce 20 at a shooting percent of 0.5 gives 10.
            return _hitForce * _currentShootingPercent;
        }

        public void Hide()
        {
            if (_trajectoryController != null)
            {
                _trajectoryController.Disable();
            }
        }

        public void StartAiming(bool withTrajectory = true)
        {
            _startShootTime = 0;
            _showTrajectory = withTrajectory;
            _completedWeaponsSkillsCount = 0;
            // Spawns the projectile to aim with, despawning any unfired one still held.
            CreateProjectile();

            // Fallback when Start has not yet set a controller or found none.
            if (_trajectoryController == null)
            {
                _trajectoryController = FindObjectOfType<TrajectoryController>();
            }

            if (_trajectoryController != null && _showTrajectory)
            {
                _trajectoryController.Enable();
            }
        }

        public void UpdateParameters(float forcePrecent, Vector2 direction)
        {
            _currentShootingPercent = forcePrecent;
            // Scales linearly: 0.5 with the default maximum of 10 gives a force of 5.
            _currentForce = forcePrecent * _maxShootingForce;
            _direction = direction;

            // For example, direction (0, 1) gives 90 degrees.
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

            if (_currentProjectile != null)
            {
                Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);
                _currentProjectile.transform.eulerAngles = rotation.eulerAngles;

                // Passes -180 to RotateX when the projectile's right axis points leftwards after
                // rotation, otherwise 0.
                Vector3 axisX = Vector3.Dot(Vector2.right, _currentProjectile.transform.right) > 0f ? Vector3.zero : new Vector3(-180f, 0f, 0f);
                _currentProjectileController.RotateX(axisX.x);

                // Computed only while a projectile is held; Shoot relies on at least one call here
                // before it.
                _startingPosition = (Vector2)_currentProjectile.transform.position + CalculateOffset();

                if (_showTrajectory)
                {
                   // The trajectory gets the same start point, force, direction and mover that
                   // Shoot later passes on.
                   _trajectoryController.UpdatePoints(forcePrecent, _currentForce, _direction, _startingPosition, _currentProjectileMover);
                }
            }
        }

        public void SetActiveHighlightTrajectory()
        {
            _trajectoryController.ActivateHighlight();
        }

        /// <summary>
        /// Polls every frame. Both completion messages are sent only if the shot is still marked
        /// (start time above zero) and a projectile is held when the loop ends.
        /// </summary>
        private IEnumerator TimeoutCheck()
        {
            // For example, a shot at 30 seconds with the default timeout of 10 leaves the loop
            // after 40 seconds, unless the start time is reset or set negative.
            while(_startShootTime >= 0 && _startShootTime + _timeout >= Time.timeSinceLevelLoad)
            {
                yield return null;
            }

            if (_startShootTime > 0)
            {
                if(_currentProjectile != null)
                {
                    Debug.Log("Projectile timeout");
                    _startShootTime = 0;
                    MessagesManager.SendMessage(new AllWeaponSkillsCompletedMessage(this));
                    MessagesManager.SendMessage(new WeaponCompleteMessage(this));
                }
            }
        }

        public void Shoot()
        {
            // Must be set before the coroutine starts, because its loop reads it.
            _startShootTime = Time.timeSinceLevelLoad;
            StartCoroutine(TimeoutCheck());

            _currentProjectile.transform.position = _startingPosition;
            
            if (_skills != null)
            {
                // Every skill gets this projectile and the current damage before release.
                foreach (BaseWeaponSkill weaponSkill in _skills)
                {
                    weaponSkill.ActiveProjectile = _currentProjectile;
                    weaponSkill.Damage = Damage;
                }
            }
           
            // Detached so the projectile moves in world space instead of following the weapon's
            // parent.
            _currentProjectile.transform.SetParent(null);
            _currentProjectileController.EnableVisuals(true);
            _currentProjectileController.Damage = Damage;
            _currentProjectileController.HitForce = CalculateHitForce();
            _currentProjectileController.Activate();
            // Cleared before BeginMove; the mover receives the rigidbody field, which still refers
            // to the launched projectile.
            _currentProjectile = null;
            _currentProjectileMover.BeginMove(_currentProjectileRigidbody2D, _currentForce, _direction);
            // Arms the resting-on-ground check in FixedUpdate.
            _broadcastMessage = true;
            _trajectoryController.Disable();

            if (!string.IsNullOrEmpty(_shootSFX))
                AudioController.Instance.SoundsManager.PlayOnce(_shootSFX, true);

            OnShootEvent?.Invoke();
        }

        public void CreateProjectile()
        {
            if (_currentProjectile != null)
            {
                PoolsManager.Despawn(_currentProjectile);
            }

            // Spawned at the origin with the weapon's x rotation, then parented and reset to local
            // zero so it sits at the parent's origin.
            _currentProjectile = PoolsManager.Spawn(ProjectilePrefab, Vector3.zero, Quaternion.Euler(transform.eulerAngles.x, 0f, 0f));
            _currentProjectile.transform.SetParent(GetProjectileParent());
            FindObjectOfType<GameItemsManager>().RegisterItem(_currentProjectile);
            _currentProjectile.transform.localPosition = Vector3.zero;

            _currentProjectileRigidbody2D = _currentProjectile.GetComponent<Rigidbody2D>();
            // A reused pooled instance starts at rest, with physics off until BeginMove turns
            // simulation on.
            _currentProjectileRigidbody2D.velocity = Vector2.zero;
            _currentProjectileRigidbody2D.simulated = false;

            _currentProjectileMover = _currentProjectile.GetComponent<BaseMover>();
            // Keeps a mover such as ArrowMover from acting on the held projectile until BeginMove.
            _currentProjectileMover.Deactivate();

            _currentProjectileController = _currentProjectile.GetComponent<ProjectileController>();
            // Hidden while aiming; Shoot shows it again.
            _currentProjectileController.EnableVisuals(false);
        }

        public void Reload()
        {
            CreateProjectile();
        }

        public void ActivateSkill()
        {
            if(HasActiveSkill)
            {               
                _activeWeaponSkill.Active();
            }
        }

        public IWeaponSkill GetWeaponSkill()
        {
            return _activeWeaponSkill;
        }

        public IMover GetProjectileMover()
        {
            return _currentProjectileMover;
        }

        public virtual Vector2 CalculateOffset()
        {
            // For example, direction (3, 4) gives (1.5, 2), 2.5 units along the aim; a zero
            // direction gives no offset.
            return _direction.normalized * 2.5f;
        }

        /// <summary>
        /// Subclasses choose the transform the unfired projectile is attached to.
        /// </summary>
        public abstract Transform GetProjectileParent();
        #endregion

        #region Message system methods
  
        public void Listen()
        {
            MessagesManager.StartListening(this);
        }

        public void OnMessage(IMessageParameter parameter)
        {
            var weaponSkillComplete = parameter as WeaponSkillCompleteMessage;
            if (weaponSkillComplete != null && weaponSkillComplete.Skill.OwnerWeapon == this)
            {
                _completedWeaponsSkillsCount++;
                Debug.LogFormat("WeaponGO: {0}| SkillName: {1}| All skills count: {2}| Completed weapon skills: {3}", gameObject.name, weaponSkillComplete.Skill.GetType(), _skills.Count, _completedWeaponsSkillsCount);
                // For example, with two skills the second completion sends the messages and resets
                // the count. AllWeaponSkillsCompletedMessage always precedes
                // WeaponCompleteMessage, as in TimeoutCheck.
                if (_completedWeaponsSkillsCount >= _skills.Count)
                {
                    _startShootTime = 0;
                    _completedWeaponsSkillsCount = 0;
                    MessagesManager.SendMessage(new AllWeaponSkillsCompletedMessage(this));
                    Debug.Log("Skill complete");
                    MessagesManager.SendMessage(new WeaponCompleteMessage(this));
                }
            }

            var borderHit = parameter as BorderHitMessage;
            // The controller field still refers to the launched projectile after Shoot, until the
            // next CreateProjectile replaces it.
            if (borderHit != null && borderHit.ProjectileController == _currentProjectileController)
            {
                _startShootTime = 0;
                MessagesManager.SendMessage(new WeaponCompleteMessage(this));
            }
        }

        /// <summary>
        /// True when the skill, cast with as to BaseWeaponSkill, is the same reference as an entry
        /// of _skills; false for an empty or null list.
        /// </summary>
        private bool CheckIsMine(IWeaponSkill skill)
        {
            if(_skills != null && _skills.Count > 0)
            {
                for (int i = 0; i < _skills.Count; i++)
                {
                    if (_skills[i] == skill as BaseWeaponSkill)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public void StopListening()
        {
            MessagesManager.StopListening(this);
        }

        #endregion

        #region Debug
        /// <summary>
        /// Marks the computed start point with a small red cube once a projectile controller
        /// exists.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            if (_currentProjectileController != null)
            {
                Gizmos.DrawWireCube(_startingPosition, new Vector3(0.1f, 0.1f, 0.1f));
            }
        }
        #endregion
    }
}
