/*
 * Holds one current state and remembers the previous one. ChangeState exits the old state, swaps
 * the two, then enters the new one. Execute forwards to whatever state is current.
 * FinishCurrentState follows the current state's NextState link, and SwitchToPreviousState swaps
 * the current and previous states.
 */
using UnityEngine;

namespace Assets.Scripts.Utils.StateMashine
{
    public class StateMashine
    {
        private IState _currentState;
        public IState CurrentState => _currentState;

        private IState _previousState;
        public IState PreviousState => _previousState;

        /// <summary>
        /// Fixed at construction; when it is true, every ChangeState call logs its transition.
        /// </summary>
        private bool _showLogs;

        public StateMashine(bool showLogs = false)
        {
            _showLogs = showLogs;
        }

        public void ChangeState(IState newState)
        {
            // The old state's Exit runs before logging and before the swap, so OnExit sees the
            // machine still pointing at the state being left.
            if (_currentState != null) 
            {
                _currentState.Exit();
            }

            if (_showLogs)
            {
                Debug.Log($"Change state from {(_currentState != null ? _currentState.ToString() : "null")} to: {newState}");
            }

            // The previous state is overwritten on every change, even with null, so only one step
            // of history is kept. ChangeState(null) exits the current state and leaves the machine
            // idle.
            _previousState = _currentState;
            _currentState = newState;

            if (_currentState != null)
            {
                _currentState.Enter();
            }
        }

        public void FinishCurrentState()
        {
            // NextState is read as the argument before ChangeState calls Exit. If Exit then clears
            // it, the target has already been captured. With no NextState, the call does nothing.
            if (_currentState != null && _currentState.NextState != null)
            {
                ChangeState(_currentState.NextState);
            }
        }

        /// <summary>
        /// Swaps current and previous without logging. Example: with A current and B previous, one
        /// call makes B current and A previous, and a second call restores A.
        /// </summary>
        public void SwitchToPreviousState()
        {
            if (_previousState != null)
            {
                _currentState.Exit();
                var newPreviousState = _currentState;

                _currentState = _previousState;
                _currentState.Enter();

                _previousState = newPreviousState;
            }
        }

        public void Execute()
        {
            if (_currentState != null)
            {
                _currentState.Execute();
            }
        }
    }
}
