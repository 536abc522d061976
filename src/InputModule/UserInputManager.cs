using InputModule.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;

namespace InputModule
{
    /// <summary>
    /// Hands the player's pointer drags, in world units, to the one bound controllable: press
    /// begins a drag, holding moves it, release ends it. Nothing reaches it while input is locked.
    /// </summary>
    public class UserInputManager : MonoBehaviour
    {
        private IControllable _currentControllable;
        private bool _isInputLocked;
        private bool _isDragging;

        public static UserInputManager Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            if (_isInputLocked || !IsAlive(_currentControllable) || Camera.main == null)
            {
                return;
            }

            Vector2 pointerPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            // A press on a UI element (a button) is the UI's, not a drag.
            if (Input.GetMouseButtonDown(0) && !(EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()))
            {
                _isDragging = true;
                _currentControllable.BeginDrag(pointerPosition);
            }
            else if (_isDragging && Input.GetMouseButton(0))
            {
                _currentControllable.UpdatePointerPosition(pointerPosition);
            }

            if (_isDragging && Input.GetMouseButtonUp(0))
            {
                _isDragging = false;
                _currentControllable.EndDrag(pointerPosition);
            }
        }

        /// <summary>
        /// The previous controllable is unbound first; binding the one already bound changes
        /// nothing. Null leaves nothing bound.
        /// </summary>
        public void BindControllable(IControllable controllable)
        {
            if (controllable == _currentControllable)
            {
                return;
            }

            if (IsAlive(_currentControllable))
            {
                _currentControllable.Unbineded(this);
            }

            _currentControllable = controllable;
            _isDragging = false;

            if (IsAlive(_currentControllable))
            {
                _currentControllable.Bineded(this);
            }
        }

        /// <summary>
        /// Locking drops a drag in progress.
        /// </summary>
        public void SetInputLockedState(bool isLocked)
        {
            _isInputLocked = isLocked;

            if (isLocked)
            {
                _isDragging = false;
            }
        }

        /// <summary>
        /// Unity's null check for controllables that are destroyed scene objects.
        /// </summary>
        private static bool IsAlive(IControllable controllable)
        {
            return controllable is Object unityObject ? unityObject != null : controllable != null;
        }
    }
}
