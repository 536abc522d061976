/*
 * Base for states run by StateMashine. Enter, Execute and Exit each invoke an optional delegate
 * that callers assign. WithNextState stores the state that StateMashine.FinishCurrentState moves
 * to, and it returns this so the call can be chained after construction.
 */
using System;

namespace Assets.Scripts.Utils.StateMashine
{
    public abstract class BaseState : IState
    {
        public System.Action OnEnter { get; set; }
        public System.Action OnExecute { get; set; }
        public System.Action OnExit { get; set; }

        private IState _nextState;
        public IState NextState => _nextState;

        public virtual IState WithNextState(IState nextState)
        {
            _nextState = nextState;
            return this;
        }

        public virtual void Enter()
        {
            OnEnter?.Invoke();
        }

        public virtual void Execute()
        {
            OnExecute?.Invoke();
        }

        public virtual void Exit()
        {
            // The stored next state is cleared only when an OnExit callback is assigned. Without
            // one, the link survives Exit, and a later FinishCurrentState follows it again after
            // the state is re-entered.
            if (OnExit != null)
            {
                OnExit.Invoke();
                _nextState = null;
            }
        }

        /// <summary>
        /// Returns the concrete class name, which StateMashine prints in its transition logs.
        /// </summary>
        public override string ToString()
        {
            return GetType().Name;
        }
    }
}
