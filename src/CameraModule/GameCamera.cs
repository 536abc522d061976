using UnityEngine;

namespace CameraModule
{
    /// <summary>
    /// The game's camera: follows the targets of a CameraTargetSettings and zooms out with the
    /// shot force. Sizes run from the camera's own orthographic size (the default) to
    /// _maxCameraSize.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class GameCamera : MonoBehaviour
    {
        [SerializeField] private float _maxCameraSize = 10f;
        [SerializeField] private float _followSpeed = 2f;
        [SerializeField] private float _fastFollowSpeed = 6f;
        [SerializeField] private float _sizeChangeSpeed = 3f;
        /// <summary>
        /// How close to its target position the camera counts as focused.
        /// </summary>
        [SerializeField] private float _focusDistance = 0.1f;

        private Camera _camera;
        private float _defaultCameraSize;
        private float _targetCameraSize;
        private CameraTargetSettings _targetSettings;
        private bool _isOffsetHeightWithScale;
        private bool _withFastMove;
        private bool _isScaleLocked;
        private bool _isFocused = true;

        public static GameCamera Instance { get; private set; }

        /// <summary>
        /// False from SetTarget until the camera reaches the new target.
        /// </summary>
        public bool IsFocused => _isFocused;

        private void Awake()
        {
            Instance = this;
            _camera = GetComponent<Camera>();
            _defaultCameraSize = _camera.orthographicSize;
            _targetCameraSize = _defaultCameraSize;
        }

        private void LateUpdate()
        {
            _camera.orthographicSize = Mathf.Lerp(_camera.orthographicSize, _targetCameraSize, Mathf.Clamp01(_sizeChangeSpeed * Time.deltaTime));

            Vector3 targetPosition;
            if (!TryGetTargetPosition(out targetPosition))
            {
                _isFocused = true;
                return;
            }

            float speed = (_withFastMove || _targetSettings.FastTarget ? _fastFollowSpeed : _followSpeed) * _targetSettings.CameraSpeedMultiplier;
            Vector2 position = Vector2.Lerp(transform.position, targetPosition, Mathf.Clamp01(speed * Time.deltaTime));
            transform.position = new Vector3(position.x, position.y, transform.position.z);
            _isFocused = Vector2.Distance(transform.position, targetPosition) <= _focusDistance;
        }

        /// <summary>
        /// The middle of the live targets plus the offset; false without targets.
        /// </summary>
        private bool TryGetTargetPosition(out Vector3 targetPosition)
        {
            targetPosition = transform.position;

            if (_targetSettings == null || _targetSettings.Targets == null)
            {
                return false;
            }

            Vector3 sum = Vector3.zero;
            int count = 0;
            foreach (Transform target in _targetSettings.Targets)
            {
                if (target != null)
                {
                    sum += target.position;
                    count++;
                }
            }

            if (count == 0)
            {
                return false;
            }

            Vector3 offset = _targetSettings.Offset;
            if (_isOffsetHeightWithScale)
            {
                // A zoomed out camera lifts the offset as much, so the target keeps its place on
                // screen.
                offset.y *= _camera.orthographicSize / _defaultCameraSize;
            }

            targetPosition = sum / count + offset;
            return true;
        }

        /// <summary>
        /// Follows the given targets (null stops following). useScale brings the size back to the
        /// default, isOffsetHeightWithScale scales the offset's height with the zoom, withFastMove
        /// moves at the fast speed.
        /// </summary>
        public void SetTarget(CameraTargetSettings settings = null, bool useScale = false, bool isOffsetHeightWithScale = false, bool withFastMove = false)
        {
            _targetSettings = settings;
            _isOffsetHeightWithScale = isOffsetHeightWithScale;
            _withFastMove = withFastMove;
            _isFocused = false;

            if (useScale && !_isScaleLocked)
            {
                _targetCameraSize = _defaultCameraSize;
            }
        }

        /// <summary>
        /// Puts the camera there at once (keeping its depth) and stops following.
        /// </summary>
        public void SetCameraPosition(Vector3 position)
        {
            _targetSettings = null;
            transform.position = new Vector3(position.x, position.y, transform.position.z);
        }

        /// <summary>
        /// 0 is the default size, 1 the maximum; without smooth the size changes at once. Ignored
        /// while the scale is locked.
        /// </summary>
        public void ChangeCameraSize(float sizeRatio, bool smooth = true)
        {
            if (_isScaleLocked)
            {
                return;
            }

            _targetCameraSize = Mathf.Lerp(_defaultCameraSize, _maxCameraSize, sizeRatio);

            if (!smooth)
            {
                _camera.orthographicSize = _targetCameraSize;
            }
        }

        public void SetScaleLocked(bool isLocked)
        {
            _isScaleLocked = isLocked;
        }

        public float GetMaxCameraWidthInUnits()
        {
            return 2f * _maxCameraSize * _camera.aspect;
        }
    }
}
