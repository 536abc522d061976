/*
 * Drives a character's Animator by switching bool parameters named after AnimationState values,
 * and swaps face pieces by toggling children of the eye and mouth roots. PlayAnimation records the
 * outgoing state, hides that state's configured item objects, then clears the old state's bool and
 * sets the new one. SetNextAnimationAfterCurrent queues a follow-up state through a coroutine that
 * waits out the current clip's length. Any later PlayAnimation call stops that coroutine, which
 * cancels the queued state. SetCharacterFace works on its own and applies the first FaceState
 * whose type matches. Public methods return this so calls can be chained.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CharacterModule
{
    public class CharacterAnimation : MonoBehaviour
    {
        [SerializeField] private Animator _characterAnimator;
        /// <summary>
        /// Per-state lists of objects that DisablePrevAnimationItems hides when the matching state
        /// is left; this class never activates them.
        /// </summary>
        [SerializeField] private AnimationStateItemsSettings[] _animationsSettings;

        [SerializeField] private Transform _leftEyeRoot;
        [SerializeField] private Transform _rightEyeRoot;
        [SerializeField] private Transform _mouthRoot;

        /// <summary>
        /// Face presets; each lists the exact child objects under the eye and mouth roots that
        /// should be visible.
        /// </summary>
        [SerializeField] private FaceState[] _faces;

        /// <summary>
        /// State left by the most recent change in PlayAnimation; DisablePrevAnimationItems reads
        /// it.
        /// </summary>
        private AnimationState _previourState;
        private AnimationState _currentState;
        private AnimationState _nextState;

        public AnimationState CurrentState => _currentState;
        private void Awake()
        {
            // Falls back to the first Animator found by GetComponentInChildren, which also checks
            // this object itself.
            if (_characterAnimator == null)
            {
                _characterAnimator = gameObject.GetComponentInChildren<Animator>();
            }
        }

        public CharacterAnimation SetActiveAnimator(bool active)
        {
            if (_characterAnimator != null)
            {
                if (active)
                {
                    _characterAnimator.enabled = true;
                }
                else
                {
                    // Switching to None before disabling clears the playing state's bool, sets the
                    // None bool and cancels any queued follow-up.
                    PlayAnimation(AnimationState.None);
                    _characterAnimator.enabled = false;
                }

            }

            return this;
        }

        public CharacterAnimation SetCharacterFace(FaceStateType faceStateType)
        {
            // With no presets configured, the face is left untouched.
            if (_faces == null || _faces.Length == 0) return this;

            foreach (var state in _faces)
            {
                // Only the first matching preset is applied, because of the return below, so later
                // presets of the same type are ignored. If no preset matches, nothing changes.
                if (state != null && state.StateType == faceStateType)
                {
                    // Eyes
                    if (_leftEyeRoot != null)
                    {
                        // Every child is set explicitly: shown if the preset lists it, hidden
                        // otherwise, so pieces from the previous face do not linger. Example: a
                        // root with children Open and Closed and a preset listing Closed ends with
                        // only Closed active.
                        for (int i = 0; i < _leftEyeRoot.childCount; i++)
                        {
                            var child = _leftEyeRoot.GetChild(i);
                            if (child != null)
                            {
                                if (ContainsInArray(state.StateItems, child.gameObject))
                                {
                                    child.gameObject.SetActive(true);
                                }
                                else
                                {
                                    child.gameObject.SetActive(false);
                                }
                            }
                        }
                    }

                    // The right eye and mouth roots follow the same rule; a null root is skipped.
                    if (_rightEyeRoot != null)
                    {
                        for (int i = 0; i < _rightEyeRoot.childCount; i++)
                        {
                            var child = _rightEyeRoot.GetChild(i);
                            if (child != null)
                            {
                                if (ContainsInArray(state.StateItems, child.gameObject))
                                {
                                    child.gameObject.SetActive(true);
                                }
                                else
                                {
                                    child.gameObject.SetActive(false);
                                }
                            }
                        }
                    }

                    if (_mouthRoot != null)
                    {
                        for (int i = 0; i < _mouthRoot.childCount; i++)
                        {
                            var child = _mouthRoot.GetChild(i);
                            if (child != null)
                            {
                                if (ContainsInArray(state.StateItems, child.gameObject))
                                {
                                    child.gameObject.SetActive(true);
                                }
                                else
                                {
                                    child.gameObject.SetActive(false);
                                }
                            }
                        }
                    }
                    return this;
                }
            }

            return this;
        }

        /// <summary>
        /// Linear search by reference equality. Expects a non-null array.
        /// </summary>
        private bool ContainsInArray(GameObject[] array, GameObject item)
        {
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] == item)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hides every item of every settings entry whose AnimationType equals _previourState; when
        /// several entries share that type, all of them are processed.
        /// </summary>
        private void DisablePrevAnimationItems()
        {
            AnimationStateItemsSettings setting;
            int i = 0;
            for (; i < _animationsSettings.Length; i++)
            {
                if (_animationsSettings[i].AnimationType == _previourState)
                {
                    setting = _animationsSettings[i];
                    for (int j = 0; j < setting.AnimationItems.Length; j++)
                    {
                        setting.AnimationItems[j].SetActive(false);
                    }
                }
            }
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        public CharacterAnimation PlayAnimation(AnimationState state)
        {
            // Stopping coroutines first means any direct call cancels a follow-up queued by
            // SetNextAnimationAfterCurrent, even when the requested state is already current.
            StopAllCoroutines();
            // Requesting the current state does nothing more, so its bool is not toggled again by
            // this method.
            if (_currentState != state)
            {
                _previourState = _currentState;
                _currentState = state;

                // Must run after _previourState is updated, since it reads that field.
                DisablePrevAnimationItems();

                // None gets the same bool swap as any other state and then returns early.
                if (state == AnimationState.None)
                {
                    _characterAnimator.SetBool(_previourState.ToString(), false);
                    _characterAnimator.SetBool(_currentState.ToString(), true);
                    return this;
                }

                // Parameter names come from the enum member names, so the controller must define a
                // bool for every state used, None included, and renaming a member breaks the link.
                // Example: going from state A to state B sets A's bool false and B's true.
                _characterAnimator.SetBool(_previourState.ToString(), false);
                _characterAnimator.SetBool(_currentState.ToString(), true);
            }

            return this;
        }

        /// <summary>
        /// Call this after PlayAnimation, because any PlayAnimation made afterwards stops the
        /// waiting coroutine.
        /// </summary>
        public CharacterAnimation SetNextAnimationAfterCurrent(AnimationState state)
        {
            // Unity's overloaded == makes this true once the component is destroyed. Returning
            // null then skips StartCoroutine, so callers chaining on the result must handle null.
            if(this == null)
            {
                return null;
            }

            _nextState = state;
            // Earlier waiters are not stopped here. After two calls in a row, the first waiter to
            // finish calls PlayAnimation, which stops the other.
            StartCoroutine(WaitForEndOfCurrentAnimation(_nextState));
            return this;
        }

        IEnumerator WaitForEndOfCurrentAnimation(AnimationState nextState)
        {
            // Waits one frame so the Animator reports the state set this frame; while it is still
            // in the transition, the state being entered is the next state, not the current one.
            // Length is taken from layer 0 only. For example, a 1.2 s clip queues the next state
            // about 1.2 s later.
            yield return new WaitForEndOfFrame();
            AnimatorStateInfo animationState = _characterAnimator.IsInTransition(0) ? _characterAnimator.GetNextAnimatorStateInfo(0) : _characterAnimator.GetCurrentAnimatorStateInfo(0);
            float animationLength = animationState.length;
            // A zero length still waits for the next frame, then plays the follow-up.
            yield return new WaitForSeconds(animationLength);
            PlayAnimation(nextState);
        }
    }

    /// <summary>
    /// Inspector-editable pairing of an animation state with the objects hidden when that state is
    /// left.
    /// </summary>
    [System.Serializable]
    public class AnimationStateItemsSettings
    {
        public AnimationState AnimationType;
        public GameObject[] AnimationItems;
    }

    /// <summary>
    /// Inspector-editable face preset: its type and the exact child objects shown for it.
    /// </summary>
    [System.Serializable]
    public class FaceState
    {
        public FaceStateType StateType;
        public GameObject[] StateItems;
    }
}
