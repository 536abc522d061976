/*
 * Drives a drag-to-aim shooting character. A drag from a start point aims the equipped weapon: its
 * length sets a force ratio, and its direction sets the shooting angle, body tilt and facing.
 * Releasing above a minimum ratio fires the weapon. Every state change goes through
 * SwitchCharacterState, which raises OnCharacterStateChanged; ChangeState, subscribed in Awake,
 * then reconfigures animator, ragdoll physics, colliders, face and weapon visibility for the new
 * state. Hits, ragdoll requests, border hits and weapon completion arrive through OnMessage once
 * Listen has run in Start; they knock the character into Fall and start a Standup coroutine that
 * later returns it to Idle. In a Photon room the owning client relays drag begin, pointer updates
 * and drag end as RPCs, remote copies smooth the received pointer in Update, and health for
 * network characters is changed on the master client and pushed with SyncHealth.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Events;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.MessagesSystem;
using UnityEngine;
using WeaponModule.Interfaces;
using InputModule;
using InputModule.Interfaces;
using GameManagment;
using GameManagment.GameModeModule;
using Scripts.UI.Menu;
using CameraModule;
using CharacterModule.Interfaces;
using CharacterModule.Enums;

namespace CharacterModule
{
    /// <summary>
    /// Fetches its pose, ragdoll, health, animation and damage components, a PhotonView and an
    /// optional Collider2D from its own GameObject in Awake.
    /// </summary>
    public class Character : MonoBehaviour, ICharacter, IControllable, IMessageListener
    {
        [SerializeField]
        Transform _primaryHandleTransform;
        [SerializeField]
        Transform _secondaryHandleTransform;

        /// <summary>
        /// When set, BeginDrag anchors the aim at the body transform's world position instead of
        /// the pointer's first touch.
        /// </summary>
        [SerializeField]
        bool _useCharacterPivotAsAimStartPoint;

        /// <summary>
        /// UpdatePointerPosition rotates the body around Z only when the signed shooting angle
        /// exceeds this many degrees; otherwise the body keeps its last rotation.
        /// </summary>
        [SerializeField]
        float _rotationAngleLimit = 10f;

        /// <summary>
        /// EndDrag fires only when the force ratio is strictly above this value. With 0.2 and
        /// MaxForceRadius 2, a release 0.4 units or less from the start point cancels the shot and
        /// hides the weapon.
        /// </summary>
        [SerializeField]
        float _minShootingForceRatio = 0.2f;
        public float MinShootingForceRatio => _minShootingForceRatio;

        /// <summary>
        /// Raised by SwitchCharacterState with the new state. Awake adds ChangeState and
        /// SelfDestroy removes it; because the property is settable, assigning it outright replaces
        /// that handler.
        /// </summary>
        public Action<CharacterState> OnCharacterStateChanged { get; set; }

        /// <summary>
        /// Drag length, in pointer units, that maps to a force ratio of 1. Longer drags are clamped
        /// to it, both for the aim end point and in CalculateShootingForce.
        /// </summary>
        [SerializeField]
        float _maxForceRadius = 2.0f;
        public float MaxForceRadius
        {
            get { return _maxForceRadius; }
            set { _maxForceRadius = value; }
        }
        
        /// <summary>
        /// Start applies this through FlipCharacter, and SetCharacterDirection and
        /// UpdatePointerPosition change it. It also picks the reference axis for the shooting
        /// angle.
        /// </summary>
        [SerializeField]
        bool _facingRight = true;

        /// <summary>
        /// Aiming tilts this transform and shifts it vertically. It is also the aim anchor when the
        /// pivot option is on and the target passed to the drag helper, and its root is what
        /// SelfDestroy destroys.
        /// </summary>
        [SerializeField]
        Transform _bodyTransform;
        public Transform CharacterTransform => _bodyTransform;
        public Transform CurrentWeaponProjectile => _currentWeaponProjectile;

        [Header("Effects")]
        [SerializeField]
        GameObject _bloodEffect;

        [SerializeField]
        GameObject _fatalityBloodEffect;

        /// <summary>
        /// Played through the audio controller on each hit; a null or empty value skips the sound.
        /// </summary>
        [SerializeField]
        string _hitSound;

        //character shooting
        bool _canShoot = false;

        /// <summary>
        /// True while Standup runs. Hits and ragdoll requests check it to stop the running
        /// coroutine before starting a new one, so only one stand-up is active.
        /// </summary>
        bool _isStendup = false;
        /// <summary>
        /// Handle of the latest Standup coroutine, kept so StopCoroutine can cancel it on a new
        /// knockdown.
        /// </summary>
        Coroutine _standupCoroutine;

        CharacterState _currentCharacterState = CharacterState.Idle;
        IWeapon _currentWeapon;
        /// <summary>
        /// Body local Y recorded by ShowWeapon; UpdatePointerPosition uses it as the baseline when
        /// deriving the aiming offset.
        /// </summary>
        float _spineBoneStartOffset = 0;
        float _spineBoneCurrentOffset = 0;
        /// <summary>
        /// When true, damage is subtracted only on the master client. Drag helpers show for this
        /// character only if its view is mine or ShowDragHelpers forced them on.
        /// </summary>
        bool _isNetworkPlayer = false;
        
        /// <summary>
        /// Degrees between the facing axis and the aim vector, made negative when the pointer is
        /// dragged above the start point.
        /// </summary>
        float _shootingAngle = 0;
        float _shootingForceRatio = 0;
        /// <summary>
        /// Last absolute angle relayed to other clients. A new pointer RPC goes out only when the
        /// angle moves more than 1 degree from it, which throttles traffic.
        /// </summary>
        float _lastShootingAngle = 0;

        /// <summary>
        /// Anchor of the current drag, set in BeginDrag; all force and direction math measures from
        /// it.
        /// </summary>
        private Vector2 _startPointerPosition;

        /// <summary>
        /// Root transform of the projectile captured when aiming starts. Trigger callbacks and hit
        /// messages compare against it to recognise this character's own shot, and it is cleared
        /// when the shot ends.
        /// </summary>
        Transform _currentWeaponProjectile;
        /// <summary>
        /// Projectile-layer colliders of the own projectile that are still inside the bounds
        /// trigger. The list is created lazily on first contact and cleared on entering Aiming.
        /// </summary>
        List<Collider2D> _charaterWeaponColliders;
        /// <summary>
        /// Disabled in Awake and enabled only while aiming with colliding on. When the own
        /// projectile has left it, ragdoll physics and colliders come back on.
        /// </summary>
        Collider2D _characterBoundsTrigger;

        bool _enableDragHelper = true;
        /// <summary>
        /// When false, Idle, Aiming and Fall leave the colliders and bounds trigger as they are
        /// instead of turning them on; SetCharacterColliding sets it.
        /// </summary>
        bool _enableColliding = true;
        /// <summary>
        /// Makes Shooting and WaitForSkill play Idle1 instead of Idle.
        /// </summary>
        bool _playSpecialBetweenShoots = false;

        /// <summary>
        /// Found once in Start by a scene search and possibly null, so every use is guarded.
        /// </summary>
        MenuController _uiController;

        public Transform PrimaryHandleTransform { 
            get 
            { 
                return _primaryHandleTransform;
            } 
            set 
            { 
                _primaryHandleTransform = value; 
            } 
        }
    
        public Transform SecondaryHandleTransform 
        { 
            get 
            { 
                return _secondaryHandleTransform;
            } 
            set 
            { 
                _secondaryHandleTransform = value; 
            } 
        }

        /// <summary>
        /// Writes _showDargHelpers, declared below Awake. When set, it forces the StartAiming flag
        /// and drag helper updates on even for a remote network character.
        /// </summary>
        public void ShowDragHelpers(bool show)
        {
            _showDargHelpers = show;
        }

        /// <summary>
        /// True only when the current weapon returns a skill that reports IsUsable. A weapon must
        /// already be equipped.
        /// </summary>
        public bool WeaponHasUsableSkill {
            get 
            {
                var currentWeaponSkill = _currentWeapon.GetWeaponSkill();
                
                return currentWeaponSkill != null && currentWeaponSkill.IsUsable;
            }
        }

        public CharacterState CurrentCharacterState => _currentCharacterState;
        public CharacterHealth HealthComponent => _healthManager;

        public bool CanShoot
        {
            get { return _canShoot; }
            set { _canShoot = value; }
        }

        /// <summary>
        /// Smoothed pointer for remote copies; Update lerps it toward _networkInput.
        /// </summary>
        private Vector2 _endPoint;
        /// <summary>
        /// Latest pointer received through NetworkUpdatePointerPosition. A zero vector is treated
        /// as no input, and Update then skips smoothing.
        /// </summary>
        private Vector2 _networkInput;

        CharacterPosesManager _posesManager;
        CharacterRagdoll _ragdollManager;
        CharacterHealth _healthManager;
        CharacterAnimation _animationManager;
        CharacterDamageManager _damageManager;

        PhotonView _photonView;

        /// <summary>
        /// Caches sibling components before any Start runs and turns the bounds trigger off so it
        /// is active only while aiming. It also subscribes ChangeState, so every later state switch
        /// reconfigures the character.
        /// </summary>
        private void Awake()
        {
            _posesManager = GetComponent<CharacterPosesManager>();
            _ragdollManager = GetComponent<CharacterRagdoll>();
            _healthManager = GetComponent<CharacterHealth>();
            _animationManager = GetComponent<CharacterAnimation>();
            _damageManager = GetComponent<CharacterDamageManager>();
            _photonView = gameObject.GetPhotonView();
            _characterBoundsTrigger = GetComponent<Collider2D>();

            if (_characterBoundsTrigger != null)
            {
                _characterBoundsTrigger.enabled = false;
            }

            OnCharacterStateChanged += ChangeState;
        }

        bool _showDargHelpers = false;

        // Use this for initialization
        void Start()
        {
            // Registers for messages first, then enables colliders. The initial state is already
            // Idle, so SwitchCharacterState raises nothing here, which is why the face and flip
            // are applied directly.
            Listen();
            _ragdollManager.SetCollidersActive(true, true);

            SwitchCharacterState(CharacterState.Idle);
            SetCharacterFace(FaceStateType.Idle);
            _posesManager.FlipCharacter(_facingRight);

            // FindObjectOfType returns null when no menu exists in the scene; every use below
            // checks for that.
            _uiController = FindObjectOfType<MenuController>();
        }

        private void Update()
        {
            //update points for other players
            if (!_photonView.isMine && _currentCharacterState == CharacterState.Aiming && _networkInput.magnitude > 0)
            {
                // Frame-rate dependent smoothing. At 60 fps the factor is 25/60 ≈ 0.42, so the
                // remote pointer closes about 42% of the gap each frame. Below 25 fps Lerp clamps
                // the factor to 1 and the pointer snaps. UpdatePointerPosition then replays the
                // aim locally.
                _endPoint = Vector2.Lerp(_endPoint, _networkInput, Time.deltaTime * 25f);
                UpdatePointerPosition(_endPoint);
            }
        }

        /// <summary>
        /// Raised only by OnSetActiveRagdoll after a message-triggered knockdown, not by projectile
        /// hits or BodyExplode.
        /// </summary>
        public event Action OnRagdollActivatedEvent; 

        /// <summary>
        /// Unhooks ChangeState, then destroys the whole hierarchy under the body transform's root.
        /// OnDestroy then runs for this component if it lives under that root.
        /// </summary>
        public void SelfDestroy()
        {
            OnCharacterStateChanged -= ChangeState;

            if (CharacterTransform != null)
            {
                Destroy(CharacterTransform.root.gameObject);
            }
        }

        /// <summary>
        /// Runs after _currentCharacterState already holds the new value. States without a case,
        /// such as Standup and Dead, change nothing here.
        /// </summary>
        void ChangeState(CharacterState state)
        {
            switch (state)
            {
                case CharacterState.Idle:
                    HideWeapon();
                    
                    // A character with no health left keeps the Hit face even after returning to
                    // Idle.
                    if (_healthManager.CurrentCharacterHealthPercent <= 0)
                    {
                        SetCharacterFace(FaceStateType.Hit);
                    }
                    else
                    {
                        SetCharacterFace(FaceStateType.Idle);
                    }

                    // Physics comes back on, and colliders too when allowed, undoing what Aiming
                    // and Shooting turned off.
                    _ragdollManager.SimulatePhysics(true);

                    if (_enableColliding)
                    {
                        _ragdollManager.SetCollidersActive(true, true);
                    }

                    _animationManager.SetActiveAnimator(true);

                    if(_uiController != null)
                        _uiController.HideDragHelper();

                    break;
                case CharacterState.Aiming:
                    // Starts each aim with an empty collider list, so leftover entries from a
                    // previous shot cannot keep OnTriggerExit2D waiting.
                    _charaterWeaponColliders?.Clear();

                    _animationManager.PlayAnimation(AnimationState.None);
                    SetCharacterFace(FaceStateType.Aiming);
                    // Ragdoll, physics, colliders and animator all go off, so while aiming the
                    // pose comes only from UpdatePointerPosition's rotation and offset.
                    _ragdollManager.SetRagdollOn(false);
                    _ragdollManager.SimulatePhysics(false);
                    _ragdollManager.SetCollidersActive(false, true);
                    _animationManager.SetActiveAnimator(false);
                    
                    // The bounds trigger then watches the own projectile, and OnTriggerExit2D
                    // restores physics once it has left.
                    if (_characterBoundsTrigger != null && _enableColliding)
                    {
                        _characterBoundsTrigger.enabled = true;
                    }
                    break;
                case CharacterState.Shooting:
                // Both post-shot states keep the animator on and the ragdoll, physics and
                // colliders off while an idle animation plays.
                case CharacterState.WaitForSkill:
                    SetCharacterFace(FaceStateType.Idle);
                    _animationManager.SetActiveAnimator(true);
                    _ragdollManager.SetRagdollOn(false);
                    _ragdollManager.SimulatePhysics(false);
                    _ragdollManager.SetCollidersActive(false, true);

                    if (_playSpecialBetweenShoots)
                        _animationManager.PlayAnimation(AnimationState.Idle1);
                    else
                        _animationManager.PlayAnimation(AnimationState.Idle);

                    break;
                case CharacterState.Fall:
                    // Fall only sets the face and, when allowed, colliders. Each caller in this
                    // class turns the animator off and the ragdoll on itself.
                    _animationManager.SetCharacterFace(FaceStateType.Hit);
                    if (_enableColliding)
                    {
                        _ragdollManager.SetCollidersActive(true, false);

                    }
                    break;
            }
        }

        /// <summary>
        /// During Aiming a border hit is ignored. Otherwise it ends the turn only while a weapon
        /// and a live projectile reference exist; the reference is cleared before switching to
        /// Idle.
        /// </summary>
        private void OnHitBorder(BorderHitMessage borderHitMessage)
        {
            if (_currentCharacterState == CharacterState.Aiming)
            {
                return;
            }

            if (_currentWeapon != null && _currentWeaponProjectile != null)
            {
                _currentWeaponProjectile = null;
                SwitchCharacterState(CharacterState.Idle);
            }
        }

        /// <summary>
        /// Asking for the current state is a no-op and raises nothing.
        /// </summary>
        public void ChangeCharacterState(CharacterState newState)
        {
            SwitchCharacterState(newState);
        }


        public void EnablePostionCorrection(bool enable)
        {
            _ragdollManager.EnableRootPositionCorrection(enable);
        }

        public void SetCharacterFace(FaceStateType faceType)
        {
            _animationManager.SetCharacterFace(faceType);
        }

        /// <summary>
        /// Stops every coroutine on this component, including a pending Standup, so that stand-up
        /// does not resume. It then enters Fall and hands the body fully to the ragdoll before
        /// scattering the parts with the fatality effect.
        /// </summary>
        [ContextMenu("Body explode")]
        public void BodyExplode()
        {
            if (_ragdollManager != null)
            {
                StopAllCoroutines();
                ChangeCharacterState(CharacterState.Fall);
                _animationManager.SetActiveAnimator(false);
                _ragdollManager.SetRagdollOn(true);
                _ragdollManager.SetCollidersActive(true, true);
                _ragdollManager.SimulatePhysics(true);
                _ragdollManager.ExplodeBodyParts(_fatalityBloodEffect);
                
                // The sound is skipped when no audio controller instance exists.
                if(Scripts.UI.Options.AudioController.Instance != null)
                { 
                    Scripts.UI.Options.AudioController.Instance.SoundsManager.PlayOnce("Bleeding3");
                }              
            }
        }
        
        /// <summary>
        /// Flips only on an actual change. Without a pose manager the flag still updates.
        /// </summary>
        public void SetCharacterDirection(bool facingRight)
        {
            if (_facingRight != facingRight)
            {
                _facingRight = facingRight;

                if (_posesManager != null)
                {
                    _posesManager.FlipCharacter(_facingRight);
                }
            }
        }

        /// <summary>
        /// Enters Standup and waits standupTime seconds. It then plays Jump followed by Idle if
        /// health remains, or by Fatality if not, turns the ragdoll off, waits one more second and
        /// returns to Idle.
        /// </summary>
        IEnumerator Standup(bool withIdle, float standupTime = 5)
        {
            _isStendup = true;
            SwitchCharacterState(CharacterState.Standup);
            yield return new WaitForSeconds(standupTime);
            // Overwrites the argument with a fresh health check, so damage taken during the wait
            // decides the outcome.
            withIdle = _healthManager.CurrentCharacterHealthPercent > 0;

            _animationManager.SetActiveAnimator(true);
            
            if (withIdle)
            {
                _animationManager.PlayAnimation(AnimationState.Jump).SetNextAnimationAfterCurrent(AnimationState.Idle);
            }
            else
            {
                _animationManager.PlayAnimation(AnimationState.Jump).SetNextAnimationAfterCurrent(AnimationState.Fatality);
            }

            _ragdollManager.SetRagdollOn(false);

            // Only the owner sends where its skeleton ended up, and remote copies set that
            // position through UpdateCharacterPosition.
            if (_photonView.isMine)
            {
                _photonView.RPC("UpdateCharacterPosition", PhotonTargets.Others, (Vector2)_ragdollManager.SkeletonObject.transform.position);
            }

            _animationManager.SetCharacterFace(FaceStateType.Idle);
            yield return new WaitForSeconds(1);

            // The flag is cleared last, so a hit during the final second still stops this
            // coroutine instead of running a second one alongside it.
            SwitchCharacterState(CharacterState.Idle);
            _isStendup = false;
        }

        /// <summary>
        /// Returns to Idle only when the completed weapon is this character's own and the character
        /// is not aiming, falling, standing up or dead. Completion messages for other weapons fail
        /// the reference comparison.
        /// </summary>
        private void OnCurrentWeaponCompleted(WeaponCompleteMessage weaponCompletedMessage)
        {
            if (_currentCharacterState != CharacterState.Aiming &&
                _currentCharacterState != CharacterState.Fall && 
                _currentCharacterState != CharacterState.Standup &&
                _currentCharacterState != CharacterState.Dead &&
                _currentWeapon != null && 
                weaponCompletedMessage.Weapon == _currentWeapon)
            {
                _currentWeaponProjectile = null;
                SwitchCharacterState(CharacterState.Idle);
            }
        }

        private void OnHitGround(GroundHitMessage groundHitMessage)
        {
        }

        private void OnHitCharacter(BodyPartHitMessage message)
        {
            // When the hit part's Owner is another transform, this character returns to Idle and
            // forgets its projectile. The rest of the method runs only for hits on this character.
            if (message.Owner != transform)
            {
                SwitchCharacterState(CharacterState.Idle);
                _currentWeaponProjectile = null;
                return;
            }

            if (message.ProjectileController == CurrentWeaponProjectile)//prevent the character from being damaged by his own projectiles
            {
                return;
            }

            // A character already falling ignores further hits: no sound, damage or new stand-up.
            if (_currentCharacterState == CharacterState.Fall)
                return;

            if (!string.IsNullOrEmpty(_hitSound))
                Scripts.UI.Options.AudioController.Instance.SoundsManager.PlayOnce(_hitSound, true);

            ChangeCharacterState(CharacterState.Fall);
            _animationManager.SetActiveAnimator(false);
            _ragdollManager.SetRagdollOn(true);

            // Leg hits push half as hard and cut the stand-up wait from 5 seconds to 2.
            float hitForceMultiplayer = 1;
            float standupTime = 5;

            if (message.BodyPartController != null && message.BodyPartController.HandlerBodyType == BodyPartType.Leg)
            {
                hitForceMultiplayer = 0.5f;
                standupTime = 2;
            }

            // The force points from the projectile to the hit part and scales with their distance,
            // HitForce and the multiplier. For example, a leg 0.5 units right of a projectile with
            // HitForce 10 gets (0.5·10·0.5, 0) = (2.5, 0).
            Vector2 bodyPartForce = (message.BodyPartTransform.position - message.ProjectileController.transform.position) * message.ProjectileController.HitForce * hitForceMultiplayer;

            //do not hit skeleton parts for the died character
            if (_healthManager.CurrentCharacterHealthPercent > 0)
            {
                _ragdollManager.AddForce(bodyPartForce, message.BodyPartTransform);
            }
            
            GameObject blood;
            if (_bloodEffect != null)
            {
                // The effect follows the hit part, is rotated by the force components read as
                // Euler degrees with Z at 0, and is destroyed after 4 seconds.
                blood = Instantiate(_bloodEffect, message.BodyPartTransform.position, Quaternion.identity);
                blood.transform.SetParent(message.BodyPartTransform);
                blood.transform.localRotation = Quaternion.Euler(bodyPartForce);
                Destroy(blood, 4.0f);
            }
            
            if (_healthManager != null && message.BodyPartController != null)
            {
                // A positive override replaces the computed damage. Otherwise Damage is scaled by
                // the part's multiplier, so 20 damage with multiplier 1.5 removes 30.
                float damage = message.OverrideDamageValue > 0 ? message.OverrideDamageValue : message.ProjectileController.Damage * message.BodyPartController.GetMultiplier();

                // For network characters only the master subtracts health and then pushes the
                // resulting percentage with SyncHealth, so every client ends with the master's
                // value. Offline, health is subtracted locally.
                if (_isNetworkPlayer)
                {
                    if (PhotonNetwork.isMasterClient)
                    {
                        _healthManager.RemoveHealth(damage);
                        _photonView.RPC("SyncHealth", PhotonTargets.Others, _healthManager.CurrentCharacterHealthPercent);
                    }
                }
                else
                {
                    _healthManager.RemoveHealth(damage);
                }

                // Body-part damage can be disabled by the message, but the health damage above
                // still applies.
                if (_damageManager != null && !message.IsDisabledBodyPartsDamage)
                {
                    _damageManager.ApplyDamageToBodyPart(message.BodyPartController);
                }
            }

            // A hit while standing up starts the stand-up again, from this hit.
            if (_isStendup)
            {
                StopCoroutine(_standupCoroutine);
            }

            // The health flag passed here is recomputed by Standup after its wait.
            _standupCoroutine = StartCoroutine(Standup(_healthManager.CurrentCharacterHealthPercent > 0, standupTime));
        }

        /// <summary>
        /// Ignores messages for other targets. Unless the character is already falling, it costs a
        /// flat 5 health (only on the master when networked), turns the ragdoll on, enters Fall,
        /// restarts Standup with the default 5 seconds and raises OnRagdollActivatedEvent.
        /// </summary>
        private void OnSetActiveRagdoll(SetActiveRagdollMessage message)
        {
            if (message.Target == transform)
            {
                Debug.Log("OnSetActiveRagdoll for " + message.Target.root.name);

                if (_currentCharacterState != CharacterState.Fall)
                {
                    if (_isNetworkPlayer)
                    {
                        if (PhotonNetwork.isMasterClient)
                        {
                            _healthManager.RemoveHealth(5);
                            _photonView.RPC("SyncHealth", PhotonTargets.Others, _healthManager.CurrentCharacterHealthPercent);
                        }
                    }
                    else
                    {
                        _healthManager.RemoveHealth(5);
                    }


                    _animationManager.SetActiveAnimator(false);
                    _ragdollManager.SetRagdollOn(true);
                    ChangeCharacterState(CharacterState.Fall);
                    if (_isStendup)
                    {
                        StopCoroutine(_standupCoroutine);
                    }

                    _standupCoroutine = StartCoroutine(Standup(_healthManager.CurrentCharacterHealthPercent > 0));

                    OnRagdollActivatedEvent?.Invoke();
                }
            }
        }

        /// <summary>
        /// The only place the state field changes. The field is written before handlers run, so
        /// they read the new value. Requesting the current state does nothing, so ChangeState never
        /// reruns for the same state.
        /// </summary>
        private void SwitchCharacterState(CharacterState newState)
        {
            if (_currentCharacterState != newState)
            {
                _currentCharacterState = newState;

                if (OnCharacterStateChanged != null)
                {
                    OnCharacterStateChanged(_currentCharacterState);
                }
            }
        }

        /// <summary>
        /// Reacts only to colliders whose root is the current own projectile; the list is created
        /// on first such contact, and only Projectile-layer colliders are added.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D col)
        {
            if (col.transform.root == _currentWeaponProjectile)
            {
                if (_charaterWeaponColliders == null)
                {
                    _charaterWeaponColliders = new List<Collider2D>();
                }
                if (col.gameObject.layer == LayerMask.NameToLayer("Projectile"))
                {
                    _charaterWeaponColliders.Add(col);
                }
            }
        }

        /// <summary>
        /// When the last tracked collider leaves, the trigger turns off and ragdoll physics and
        /// colliders return. A projectile with two Projectile-layer colliders restores them only
        /// after both exit; if none were recorded, the first exit restores them.
        /// </summary>
        private void OnTriggerExit2D(Collider2D col)
        {
            if (col.transform.root == _currentWeaponProjectile)
            {
                if (_charaterWeaponColliders != null && _charaterWeaponColliders.Contains(col))
                {
                    _charaterWeaponColliders.Remove(col);
                }

                if (_charaterWeaponColliders != null && _charaterWeaponColliders.Count >= 1)
                    return;

                _characterBoundsTrigger.enabled = false;
                _ragdollManager.SimulatePhysics(true);
                _ragdollManager.SetCollidersActive(true, true);

                if (_charaterWeaponColliders != null) {
                    _charaterWeaponColliders.Clear();
                }
            }
        }

        /// <summary>
        /// Destroys the equipped weapon's GameObject with the character and calls StopListening to
        /// pair with Listen in Start.
        /// </summary>
        private void OnDestroy()
        {
            if (_currentWeapon != null && _currentWeapon.GameObject != null)
                Destroy(_currentWeapon.GameObject);

            StopListening();
        }

        /// <summary>
        /// Destroys the previous weapon's GameObject unless it is the same instance, then attaches
        /// the one-handed view to the primary handle. Re-equipping the same weapon only reattaches
        /// it.
        /// </summary>
        void SetOneHandedWeapon(IWeapon weapon)
        {
            if (_currentWeapon != null && _currentWeapon != weapon)
            {
                Destroy(_currentWeapon.GameObject);
            }

            _currentWeapon = weapon;

            var oneHandedWeaponView = _currentWeapon as IOneHandedWeaponView;

            if (oneHandedWeaponView != null)
            {
                oneHandedWeaponView.SetHandleTransform(_primaryHandleTransform);
            }
        }

        /// <summary>
        /// Same replacement rule as SetOneHandedWeapon, but attaches both handles.
        /// </summary>
        void SetTwoHandedWeapon(IWeapon weapon)
        {
            if (_currentWeapon != null && _currentWeapon != weapon)
            {
                Destroy(_currentWeapon.GameObject);
            }

            _currentWeapon = weapon;


            var twoHandedWeaponView = _currentWeapon as ITwoHandedWeaponView;

            if (twoHandedWeaponView != null)
            {
                twoHandedWeaponView.SetHandlesTransforms(_primaryHandleTransform, _secondaryHandleTransform);
            }
        }

        /// <summary>
        /// Shows the view parts and applies the matching pose with the animator off. A weapon that
        /// implements both view interfaces passes through both blocks and ends in the one-handed
        /// pose. The Aiming face is set in every case.
        /// </summary>
        public void ShowWeapon()
        {
            var twoHandedWeaponView = _currentWeapon as ITwoHandedWeaponView;

            if (twoHandedWeaponView != null)
            {
                ITwoHandedWeaponView view = twoHandedWeaponView;
                
                view.Shell?.gameObject.SetActive(true);
                view.Weapon?.gameObject.SetActive(true);
                
                if (_posesManager != null)
                {
                    _animationManager?.SetActiveAnimator(false);
                    _posesManager.UpdateCharacterPose(CharacterPoseType.TwoHanded);

                    if (_bodyTransform != null)
                    {
                        // Read after UpdateCharacterPose, so the recorded baseline reflects the
                        // position after the pose change.
                        _spineBoneStartOffset = _bodyTransform.localPosition.y;
                    }
                }
            }

            var oneHandedWeaponView = _currentWeapon as IOneHandedWeaponView;

            if (oneHandedWeaponView != null)
            {
                oneHandedWeaponView.Shell?.gameObject.SetActive(true);

                if (_posesManager != null)
                {
                    _animationManager?.SetActiveAnimator(false);
                    _posesManager.UpdateCharacterPose(CharacterPoseType.OneHanded);

                    if (_bodyTransform != null)
                    {
                        _spineBoneStartOffset = _bodyTransform.localPosition.y;
                    }
                }

            }

            SetCharacterFace(FaceStateType.Aiming);

        }

        /// <summary>
        /// Hides the view parts, returns to the Idle pose, calls the weapon's Hide and turns the
        /// animator back on. Every step tolerates a missing weapon or component.
        /// </summary>
        public void HideWeapon()
        {
            var twoHandedWeaponView = _currentWeapon as ITwoHandedWeaponView;

            if (twoHandedWeaponView != null)
            {
                ITwoHandedWeaponView view = twoHandedWeaponView;
                
                if (view.Shell != null && view.Shell.gameObject != null)
                {
                    view.Shell.gameObject.SetActive(false);
                }
                if (view.Weapon != null)
                {
                    view.Weapon.gameObject.SetActive(false);
                }
            }

            var oneHandedWeaponView = _currentWeapon as IOneHandedWeaponView;

            if (oneHandedWeaponView != null)
            {
                IOneHandedWeaponView view = oneHandedWeaponView;
                if (view.Shell != null)
                {
                    view.Shell.gameObject.SetActive(false);
                }
            }

            if (_posesManager != null)
            {
                _posesManager.UpdateCharacterPose(CharacterPoseType.Idle);
            }

            if (_currentWeapon != null)
            {
                _currentWeapon.Hide();
            }

            if (_animationManager != null)
            {
                _animationManager.SetActiveAnimator(true);
            }
        }

        public IWeapon GetWeapon()
        {
            return _currentWeapon;
        }

        /// <summary>
        /// Requires an equipped weapon and returns its skill, which may be null.
        /// </summary>
        public IWeaponSkill GetWeaponSkill()
        {
            return _currentWeapon.GetWeaponSkill();
        }

        /// <summary>
        /// A null weapon only logs a warning and leaves the current weapon in place. A weapon
        /// implementing neither view interface is not equipped. The final HideWeapon keeps the
        /// weapon hidden until BeginDrag shows it.
        /// </summary>
        public void EquipWeapon(IWeapon weapon)
        {
            if (weapon == null)
            {
                Debug.LogWarning("Equipping weapon == null");
            }

            if (weapon is IOneHandedWeaponView)
            {
                SetOneHandedWeapon(weapon);
            }

            if (weapon is ITwoHandedWeaponView)
            {
                SetTwoHandedWeapon(weapon);
            }

            HideWeapon();
        }

        /// <summary>
        /// Any tag other than Player1's, including none, is treated as the second player and gets
        /// Player1's tag; only a Player1-tagged character gets Player2's.
        /// </summary>
        public string GetOppositePlayerTag()
        {
            if (!gameObject.CompareTag(Constants.Character.Player1_Tag))
            {
                return Constants.Character.Player1_Tag;
            }
            return Constants.Character.Player2_Tag;
        }

        public void Bineded(UserInputManager manager)
        {
        }

        /// <summary>
        /// Puts the weapon away, hides the drag helper, restores the idle animation and face and
        /// turns the ragdoll off. It then sets Idle, which runs ChangeState's Idle setup when the
        /// state differs.
        /// </summary>
        public void Unbineded(UserInputManager manager)
        {
            if (_currentWeapon != null)
            {
                _currentWeapon.Hide();
            }

            if (_uiController != null)
                _uiController.HideDragHelper();

            if (_animationManager != null)
            {
                _animationManager.SetActiveAnimator(true);
                _animationManager.PlayAnimation(AnimationState.Idle);
                _animationManager.SetCharacterFace(FaceStateType.Idle);
            }

            if (_ragdollManager != null)
            {
                _ragdollManager.SetRagdollOn(false);
            }

            ChangeCharacterState(CharacterState.Idle);
        }

        /// <summary>
        /// Replays the owner's drag on remote copies. Because the remote view is not mine, the
        /// replayed BeginDrag sends no RPC in turn.
        /// </summary>
        [PunRPC]
        void NetworkBeginDrag(float x, float y)
        {
            Vector2 pointerPosition = new Vector2(x, y);
            BeginDrag(pointerPosition);
        }

        /// <summary>
        /// Only stores the target; Update smooths toward it while aiming.
        /// </summary>
        [PunRPC]
        void NetworkUpdatePointerPosition(float x, float y)
        {
            Vector2 pointerPosition = new Vector2(x, y);
            _networkInput = pointerPosition;
        }

        [PunRPC]
        void NetworkEndDrag(float x, float y)
        {
            Vector2 pointerPosition = new Vector2(x, y);
            EndDrag(pointerPosition);
        }

        /// <summary>
        /// Places the skeleton where the owner's ragdoll came to rest at the end of Standup.
        /// </summary>
        [PunRPC]
        void UpdateCharacterPosition(Vector2 position)
        {
            _ragdollManager.SkeletonObject.transform.position = position;
        }

        /// <summary>
        /// Applies the master client's health percentage on other clients.
        /// </summary>
        [PunRPC]
        void SyncHealth(float healthPercent)
        {
            _healthManager.SetHealth(healthPercent);
        }

        /// <summary>
        /// On a non-master client SetIsNetworkCharacter only stores the flag and sends nothing
        /// further.
        /// </summary>
        [PunRPC]
        void SyncIsNetworkCharacter(bool isNetwork)
        {
            SetIsNetworkCharacter(isNetwork);
        }

        /// <summary>
        /// The owner relays the start of the drag first, so remote copies mirror it.
        /// </summary>
        public void BeginDrag(Vector2 pointerPosition)
        {
            if (_currentWeapon != null)
            {
                if (_photonView.isMine)
                {
                    _photonView.RPC("NetworkBeginDrag", PhotonTargets.Others, pointerPosition.x, pointerPosition.y);
                }

                // In WaitForSkill a touch activates the skill and returns, so it never starts a
                // second shot.
                if (CurrentCharacterState == CharacterState.WaitForSkill)
                {
                    ActivateSkill();
                    return;
                }

                // Aiming starts only when CanShoot is set: anchor the drag, show the weapon,
                // capture the projectile and enter Aiming.
                if (_canShoot)
                {
                    if (_useCharacterPivotAsAimStartPoint)
                    {
                        _startPointerPosition = _bodyTransform.position;
                    }
                    else
                    {
                        _startPointerPosition = pointerPosition;
                    }

                    ShowWeapon();
                    // Helpers are on for offline characters, for the locally owned one, or when
                    // forced by ShowDragHelpers.
                    _currentWeapon.StartAiming(_isNetworkPlayer == false || _photonView.isMine || _showDargHelpers);

                    // Expects the weapon to have a projectile after StartAiming; its transform is
                    // kept for own-hit and trigger checks.
                    _currentWeaponProjectile = _currentWeapon.CurrentProjectile.transform;
                    ChangeCharacterState(CharacterState.Aiming);
                }
            }
            else
            {
                Debug.LogWarningFormat("Current weapon for character {0} == null!", transform.root.name);
            }
        }

        /// <summary>
        /// Does nothing once the shot is fired, and aim is applied only in Aiming with a weapon. It
        /// derives direction, force, tilt, vertical offset and facing from the drag, then pushes
        /// them to the weapon, UI and camera.
        /// </summary>
        public void UpdatePointerPosition(Vector2 pointerPosition)
        {
            if (_currentCharacterState != CharacterState.Shooting && _currentCharacterState != CharacterState.WaitForSkill)
            {
                // With start (0,0), pointer (-3,0) and radius 2, axis (3,0) clamps to (2,0),
                // giving endPoint (-2,0). The aim vector start − endPoint is then (2,0), pointing
                // right, opposite to the drag.
                Vector2 axis = _startPointerPosition - pointerPosition;
                var endPoint = _startPointerPosition - Vector2.ClampMagnitude(axis, MaxForceRadius);

                if (_currentCharacterState == CharacterState.Aiming && _currentWeapon != null)
                {
                    // Measured against world right whatever the facing; it decides the facing
                    // below, where 90° or less faces right.
                    float angleStart = Vector2.Angle(Vector2.right, _startPointerPosition - endPoint);

                    CalculateShootingForce(pointerPosition);

                    Vector2 origin = _facingRight ? Vector2.right : -Vector2.right;
                    _shootingAngle = Vector2.Angle(origin, _startPointerPosition - endPoint);

                    // Vector2.Angle already returns 0–180, so the Abs calls leave it unchanged;
                    // only a change over 1 degree is relayed.
                    if (Mathf.Abs(Mathf.Abs(_shootingAngle) - _lastShootingAngle) > 1.0f)
                    {
                        _lastShootingAngle = Mathf.Abs(_shootingAngle);
                        if (_photonView.isMine)
                        {
                            _photonView.RPC("NetworkUpdatePointerPosition", PhotonTargets.Others, pointerPosition.x, pointerPosition.y);
                        }
                    }

                    // Dragging above the start point aims downward and makes the angle negative.
                    if (endPoint.y > _startPointerPosition.y)
                    {
                        _shootingAngle = -_shootingAngle;    
                    }

                    // With the default limit of 10, any angle of 10 or less, including every
                    // negative angle, leaves the rotation unchanged.
                    if (_shootingAngle > _rotationAngleLimit && _bodyTransform != null)
                    {
                        Vector3 euler = new Vector3(_bodyTransform.rotation.eulerAngles.x, _bodyTransform.rotation.eulerAngles.y, _shootingAngle);
                        _bodyTransform.rotation = Quaternion.Euler(euler);
                    }

                    // Folds the angle into 0–90 so left and right aims behave alike; 120° becomes
                    // 60°.
                    float angle = Mathf.Abs(angleStart);

                    if (angle > 90.0f)
                    {
                        angle = 180 - angle;
                    }
                    // The folded angle, in the 0–90 range, is mapped against the ShowWeapon
                    // baseline and -0.15 to give the body's local Y; X and Z are reset to 0.
                    _spineBoneCurrentOffset = Assets.Scripts.Utils.Math.Map(angle, 0.0f, 90.0f, _spineBoneStartOffset, -0.15f);

                    if (_bodyTransform != null)
                    {
                        _bodyTransform.localPosition = new Vector3(0, _spineBoneCurrentOffset, 0);
                    }

                    // Facing follows the aim, and FlipCharacter is called only when the side
                    // actually changes.
                    if (angleStart <= 90.0f)
                    {
                        if (_facingRight == false)
                        {
                            _facingRight = true;
                            _posesManager.FlipCharacter(true);
                        }
                    }
                    else
                    {
                        if (_facingRight)
                        {
                            _facingRight = false;
                            _posesManager.FlipCharacter(false);
                        }
                    }

                    Vector2 direction = (_startPointerPosition - endPoint).normalized;

                    // The weapon receives the force ratio and a unit direction.
                    _currentWeapon.UpdateParameters(_shootingForceRatio, direction);
                    bool showDragHelpers = _isNetworkPlayer == false || _photonView.isMine || _showDargHelpers;
                    if (_enableDragHelper && showDragHelpers)
                    {
                        // Below a ratio of 0.14 the drag helper is hidden; with radius 2 that is a
                        // drag under 0.28 units.
                        if (_shootingForceRatio < 0.14f)
                        {
                            if(_uiController != null)
                                _uiController.HideDragHelper();
                        }
                        else
                        {
                            if (_uiController != null)
                                _uiController.ShowDragHelper(CharacterTransform);
                        }

                        if (_uiController != null)
                        {
                            bool shouldHighlightTajectory = false;
                            
                            // Highlighting applies only while a tutorial manager exists and no PvE
                            // game has been played, and only for the left character of a
                            // VSComputerGameMode. The comparison uses the absolute force, ratio
                            // times MaxShootingForce.
                            if (TutorialManager.Instance != null && GameManager.Instance.GamesStats.PveGamesCount == 0)
                            {
                                var currentGameMode = GameManager.Instance.CurrentGameMode as VSComputerGameMode;
                                
                                if (currentGameMode != null && currentGameMode.LeftCharacter == this)
                                {
                                    shouldHighlightTajectory = TutorialManager.Instance.CompareWeaponForceAndDirectionWithAimHelper(_shootingForceRatio * _currentWeapon.MaxShootingForce, direction);
                                }
                                                            
                                // The tutorial helper is hidden while the aim matches it and shown
                                // otherwise.
                                TutorialManager.Instance.TrajectoryHelper.gameObject.SetActive(!shouldHighlightTajectory);
                            }
                            
                            _uiController.UpdateDragParameters(_shootingAngle, _shootingForceRatio, shouldHighlightTajectory);

                            // The highlight call casts the weapon to BaseWeapon, so it requires
                            // the current weapon to be of that type.
                            if (shouldHighlightTajectory)
                            {
                                ((Assets.Scripts.WeaponModule.BaseWeapon) _currentWeapon).SetActiveHighlightTrajectory();
                            }
                        }
                    }
                    
                    // Camera size follows the force ratio on every aiming update, even when
                    // helpers are off.
                    CameraModule.GameCamera.Instance.ChangeCameraSize(_shootingForceRatio);
                }
            }
        }

        /// <summary>
        /// At or below the minimum ratio, or with no weapon, the weapon is hidden and nothing
        /// fires. The drag helper is hidden in every case.
        /// </summary>
        public void EndDrag(Vector2 pointerPosition)
        {
            CalculateShootingForce(pointerPosition);

            if (_currentWeapon == null || _shootingForceRatio <= _minShootingForceRatio)
            {
                HideWeapon();
            }

            if (_currentWeapon != null && _shootingForceRatio > _minShootingForceRatio)
            {
                // Only a release from Aiming shoots; in any other state a strong release does
                // nothing beyond hiding the drag helper.
                if (_currentCharacterState != CharacterState.Shooting && 
                    _currentCharacterState != CharacterState.WaitForSkill && 
                    _currentCharacterState == CharacterState.Aiming)
                {
                    if (_photonView.isMine)
                    {
                        // The final pointer is sent unthrottled before NetworkEndDrag, so the
                        // remote copy's stored pointer matches the release point it receives next.
                        _photonView.RPC("NetworkUpdatePointerPosition", PhotonTargets.Others, pointerPosition.x, pointerPosition.y);
                        _photonView.RPC("NetworkEndDrag", PhotonTargets.Others, pointerPosition.x, pointerPosition.y);
                    }

                    // Runs while still in Aiming, so the weapon gets the final force and direction
                    // before Shoot.
                    UpdatePointerPosition(pointerPosition);

                    _currentWeapon.Shoot();

                    HideWeapon();
                    _animationManager.SetActiveAnimator(true);

                    // A weapon that reports a skill leads to WaitForSkill, where the next
                    // BeginDrag activates the skill; otherwise the state becomes Shooting.
                    SwitchCharacterState(_currentWeapon.GetWeaponSkill() != null ? CharacterState.WaitForSkill : CharacterState.Shooting);
                }
            }
            else
            {
                if (_uiController != null)
                    _uiController.HideDragHelper();
            }
            
            if (_uiController != null)
                _uiController.HideDragHelper();
        }
        
        /// <summary>
        /// Ratio is the drag distance, capped at MaxForceRadius, divided by MaxForceRadius. A drag
        /// of 1.5 with radius 2 gives 0.75, and any drag of 2 or more gives 1. It measures from the
        /// anchor set by the last BeginDrag.
        /// </summary>
        public void CalculateShootingForce(Vector2 pointerPosition)
        {
            Vector2 axis = _startPointerPosition - pointerPosition;
            var endPoint = _startPointerPosition - Vector2.ClampMagnitude(axis, MaxForceRadius);

            _shootingForceRatio = Mathf.Clamp01(Vector2.Distance(_startPointerPosition, endPoint) / (MaxForceRadius));
        }

        /// <summary>
        /// Only a usable skill fires, and the weapon is hidden afterwards. The state is left as it
        /// was.
        /// </summary>
        public void ActivateSkill()
        {
            if (WeaponHasUsableSkill)
            {
                _currentWeapon.ActivateSkill();
                HideWeapon();
            }
        }

        public void Listen()
        {
            MessagesManager.StartListening(this);
        }

        /// <summary>
        /// Dispatches by runtime type, and every check runs, so a message of several matching types
        /// reaches each handler. Every character receives every message; the hit, ragdoll and
        /// weapon-completion handlers filter by owner, target or weapon.
        /// </summary>
        public void OnMessage(IMessageParameter parameter)
        {
            var bodyPartHitMessage = parameter as BodyPartHitMessage;
            if (bodyPartHitMessage != null)
            {
                OnHitCharacter(bodyPartHitMessage);
            }

            var groundHitMessage = parameter as GroundHitMessage;
            if (groundHitMessage != null)
            {
                OnHitGround(groundHitMessage);
            }

            var weaponCompleteMessage = parameter as WeaponCompleteMessage;
            if (weaponCompleteMessage != null)
            {
                OnCurrentWeaponCompleted(weaponCompleteMessage);
            }

            var setActiveRagdollMessage = parameter as SetActiveRagdollMessage;
            if (setActiveRagdollMessage != null)
            {
                OnSetActiveRagdoll(setActiveRagdollMessage);
            }

            var borderHitMessage = parameter as BorderHitMessage;
            if (borderHitMessage != null)
            {
                OnHitBorder(borderHitMessage);
            }
        }

        public void StopListening()
        {
            MessagesManager.StopListening(this);
        }

        /// <summary>
        /// Stores the flag that later state changes consult and applies it to the ragdoll colliders
        /// at once.
        /// </summary>
        public void SetCharacterColliding(bool enableColliders)
        {
            _enableColliding = enableColliders;
            _ragdollManager.SetCollidersActive(_enableColliding);
        }

        /// <summary>
        /// Returns the animation component so callers can chain calls such as
        /// SetNextAnimationAfterCurrent; it returns null when the component is missing.
        /// </summary>
        public CharacterAnimation PlayAnimation(AnimationState animation)
        {
            if (_animationManager != null)
            {
                _animationManager.PlayAnimation(animation);
            }

            return _animationManager;
        }

        /// <summary>
        /// Reports None when there is no animation component.
        /// </summary>
        public AnimationState GetCurrentAnimation()
        {
            if (_animationManager != null)
            {
                return _animationManager.CurrentState;
            }
            return AnimationState.None;
        }

        public void EnableSpecialBetweenShoots(bool enable)
        {
            _playSpecialBetweenShoots = enable;
        }

        /// <summary>
        /// Inverts the argument: passing true turns drag helpers off.
        /// </summary>
        public void DisableDragHelper(bool disabled)
        {
            _enableDragHelper = !disabled;
        }

        public bool IsNetworkCharacter
        {
            get { return _isNetworkPlayer; }
        }

        /// <summary>
        /// On the master client the flag is also broadcast to the others. They store it through
        /// SyncIsNetworkCharacter and do not rebroadcast it, because they are not master.
        /// </summary>
        public void SetIsNetworkCharacter(bool isNetwork)
        {
            _isNetworkPlayer = isNetwork;
            if (PhotonNetwork.isMasterClient)
            {
                _photonView.RPC("SyncIsNetworkCharacter", PhotonTargets.Others, _isNetworkPlayer);
            }
        }
    }
}
