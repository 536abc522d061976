/*
 * State contract with optional enter, execute and exit callbacks. WithNextState returns an IState,
 * so a next state can be set as part of a chained expression.
 */
using System;

namespace Assets.Scripts.Utils.StateMashine
{
    public interface IState  
    {
        IState NextState { get; }

        Action OnEnter { get; set; }
        Action OnExecute { get; set; }
        Action OnExit { get; set; }

        void Enter();
        void Execute();
        void Exit();
        IState WithNextState(IState nextState);
        new string ToString();
    }
}
