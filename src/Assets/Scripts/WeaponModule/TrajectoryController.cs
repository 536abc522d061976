/*
 * Draws an aiming preview as a fixed set of point sprites created in Awake. The points travel
 * along the path a BaseMover predicts, are recycled, and start one after another. In auto-aim
 * mode, Update asks AIManager each frame for a flight time to the enemy's head, derives the launch
 * velocity from the left character's mover, and feeds force share, force, direction and start
 * position to UpdatePoints. It also records LastForce and LastDirection. Enable resets point
 * timing and colour, Disable hides the points, and ActivateHighlight tints them until the next
 * UpdatePoints call. The preview is shown only in a VSComputerGameMode during the player's turn.
 */
using System.Collections.Generic;
using Assets.Scripts.Utils;
using CharacterModule;
using GameManagment;
using GameManagment.GameModeModule;
using UnityEngine;
using WeaponModule;
using WeaponModule.Interfaces;
using Random = UnityEngine.Random;

namespace Assets.Scripts.WeaponModule
{
    public class TrajectoryController : MonoBehaviour
    {
        /// <summary>
        /// Scales a point's own travel time into mover path time.
        /// </summary>
        [SerializeField] 
        private float _speed = 0.5f;
        [SerializeField] 
        private int _maxTrajectoryPointsCount = 10;
        [SerializeField] 
        private float _timeBetweenPoints = 0.3f;
        /// <summary>
        /// Force share below which every point is hidden.
        /// </summary>
        [SerializeField] 
        private float _forcePercentageThreshold = 0.5f;
        [SerializeField] 
        private Color _defaultColor = Color.white;
        [SerializeField] 
        private Color _highlightColor = Color.green;
        
        [SerializeField]
        private GameObject _trajectoryPointPrefab;
        
        /// <summary>
        /// Fixed pool of points, created once and never resized.
        /// </summary>
        private List<TrajectoryPoint> _points;

        /// <summary>
        /// Shared clock for all points, advanced by fixedDeltaTime on each UpdatePoints call and
        /// reset by Enable and Disable.
        /// </summary>
        private float currentTime = 0;

        private bool _isHighlightedLastFrame = false;
        
        public float LastForce { get; private set; }

        public Vector2 LastDirection { get; private set; }

        /// <summary>
        /// Only when true does Update drive the preview itself; otherwise UpdatePoints must be
        /// called from outside.
        /// </summary>
        public bool IsAutoAimHelper = false;

        private void Awake()
        {
            _points = new List<TrajectoryPoint>(_maxTrajectoryPointsCount);

            for (int i = 0; i < _maxTrajectoryPointsCount; i++)
            {
                var pointObject = Instantiate(_trajectoryPointPrefab,  Vector3.zero, Quaternion.identity, transform);
                // Point i first waits until clock time i × _timeBetweenPoints; with 10 points and
                // 0.3 that is 0, 0.3 … 2.7, so they set off one after another.
                _points.Add(new TrajectoryPoint(pointObject.transform, pointObject.GetComponent<SpriteRenderer>(), 0.0f, _timeBetweenPoints * i));
            }
        }

        private void Update()
        {
            if (IsAutoAimHelper)
            {
                float startTime = 0.1f;
                float step = 0.05f;
                var currGameMode = GameManager.Instance.CurrentGameMode as VSComputerGameMode;
                // With no valid VS-computer match, a finished or won game, or the left character
                // at or below 0 health, the preview hides and this component disables itself, so
                // Update stops until something enables it again.
                if(currGameMode == null || currGameMode.LeftCharacter == null || currGameMode.RightCharacter == null || currGameMode.IsFinished || currGameMode.IsWin || currGameMode.LeftCharacter.HealthComponent.CurrentCharacterHealthPercent <= 0)
                {
                    Disable();
                    this.enabled = false;
                    return;
                }
               
                if (currGameMode.IsPlayerTurn && !currGameMode.IsFinished)
                {
                    // The clock is zero only after a reset, so Enable runs once at the start of
                    // each player turn rather than every frame.
                    if(currentTime == 0)
                        Enable();
                }
                else
                {
                    Disable();
                    return;
                }
                
                
                var character = currGameMode.LeftCharacter;

                var weapon = character.GetWeapon();
                // Falls back to the projectile prefab's mover when the weapon has none.
                var mover = weapon.GetProjectileMover() ?? weapon.ProjectilePrefab.GetComponent<BaseMover>();
                
                // Aims from the loaded projectile when one exists, otherwise from the character's
                // position.
                var characterMuzzlePosition = weapon.CurrentProjectile == null
                    ? character.CharacterTransform.position
                    : weapon.CurrentProjectile.transform.position;

                
                var enemyTargetPosition = AIManager.GetTargetPosition(character, Constants.Character.HeadTransformName);
                

                var timeToReachTarget = AIManager.FindTime(character, 
                    (BaseMover)mover, characterMuzzlePosition, enemyTargetPosition, startTime, int.MaxValue, step);

                var baseDirection = (Vector3)mover.CalculateTrajectoryVelocity(characterMuzzlePosition, enemyTargetPosition, timeToReachTarget);

                // The preview starts 2.5 units along the aim direction. The velocity above is
                // still computed from the unshifted position.
                characterMuzzlePosition += baseDirection.normalized * 2.5f;

                var shootingDirection = baseDirection.normalized;
                var currentForce = baseDirection.magnitude;

                float maxForce = weapon.MaxShootingForce;
                
                // E.g. force 12 of a maximum of 20 gives a share of 0.6.
                UpdatePoints(currentForce / maxForce, currentForce, shootingDirection, characterMuzzlePosition, (BaseMover)mover);

                LastForce = currentForce;
                LastDirection = shootingDirection;
            }
        }

        /// <summary>
        /// Renderers are not re-enabled here; UpdatePoints turns each one on as it starts moving.
        /// </summary>
        public void Enable()
        {
            currentTime = 0;
            int i = 0;
            foreach (var point in _points)
            {
                point.CurrentTime = 0;
                point.IsMoving = false;
                point.TargetTime = _timeBetweenPoints * i++;
                point.Renderer.color = _defaultColor;
            }
        }

        /// <summary>
        /// Timing is left as it was, so Enable is needed before the points restart from a clean
        /// stagger.
        /// </summary>
        public void Disable()
        {
            currentTime = 0;
            foreach (var point in _points)
            {
                point.Renderer.enabled = false;
            }
        }

        public void ActivateHighlight()
        {
            _isHighlightedLastFrame = true;
            foreach (var point in _points)
            {
                point.Renderer.color = _highlightColor;
            }
        }

        public void UpdatePoints(float forcePercent, float actualForce, Vector2 direction, Vector3 startingPos, BaseMover mover)
        {
            currentTime += Time.fixedDeltaTime;
            
            // A highlight therefore lasts until exactly one more UpdatePoints call.
            if (_isHighlightedLastFrame)
            {
                _isHighlightedLastFrame = false;
                
                foreach (var point in _points)
                {
                    point.Renderer.color = _defaultColor;
                }
            }
            
            // A waiting point starts moving once the clock passes its TargetTime, and its
            // TargetTime then becomes the moment it stops. A moving point past that moment stops,
            // hides, and waits one more gap before restarting.
            foreach (var point in _points)
            {
                if (point.IsMoving)
                {
                    point.CurrentTime += Time.fixedDeltaTime;
                    if (currentTime > point.TargetTime)
                    {
                        point.IsMoving = false;
                        point.CurrentTime = 0;
                        // A stopped point has CurrentTime 0, so the position update below parks it
                        // at the start position.
                        point.TargetTime = currentTime + _timeBetweenPoints;
                        point.Renderer.enabled = false;
                    }
                    else
                    {
                        if (!point.Renderer.enabled)
                        {
                            point.Renderer.enabled = true;
                        }

                        // Share of the path kept visible: share 0.7 gives 0.5, and anything at
                        // 0.35 or lower still gives 0.15.
                        var pos = Mathf.Clamp(forcePercent - 0.2f, 0.15f, 1.0f);

                        // The fraction is the remaining part of the point's lifetime ((count−1) ×
                        // gap, e.g. 2.7 s). A point is shown while its elapsed fraction is at most
                        // pos, so with pos 0.5 it is visible for the first 1.35 s of its travel.
                        if (pos < 1 - (point.TargetTime - currentTime) / ((_maxTrajectoryPointsCount - 1) * _timeBetweenPoints))
                        {
                            point.Renderer.enabled = false;
                        }
                        else
                        {
                            point.Renderer.enabled = true;
                        }
                    }
                    
                    point.Transform.position = mover.GetPositionInPath(actualForce, direction, startingPos, point.CurrentTime * _speed);
                    
                }
                else if (currentTime > point.TargetTime)
                {
                    point.IsMoving = true;
                    // Lifetime of a run: (count−1) × gap, e.g. 9 × 0.3 = 2.7 s.
                    point.TargetTime = currentTime + (_maxTrajectoryPointsCount - 1) * _timeBetweenPoints;
                }
                
                // Runs after the visibility logic above and overrides it: with threshold 0.5, a
                // share of 0.4 hides every point.
                if (forcePercent < _forcePercentageThreshold)
                {
                    if (point.Renderer.enabled)
                    {
                        point.Renderer.enabled = false;
                    }
                    
                    
                }

              
                
            }
        }
    }
    
    /// <summary>
    /// CurrentTime is the point's time along the path. TargetTime is the clock value at which it
    /// next starts (while waiting) or stops (while moving).
    /// </summary>
    public class TrajectoryPoint
    {
        public Transform Transform;
        public SpriteRenderer Renderer;
        public float CurrentTime;
        public float TargetTime;
        public bool IsMoving;
        
        public TrajectoryPoint(Transform transform, SpriteRenderer renderer, float currentTime, float targetTime)
        {
            Transform = transform;
            Renderer = renderer;
            CurrentTime = currentTime;
            TargetTime = targetTime;
        }
    }
}
