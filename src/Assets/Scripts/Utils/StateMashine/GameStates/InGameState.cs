/*
 * Empty BaseState subclass whose only difference is the name shown in transition logs.
 */
namespace Assets.Scripts.Utils.StateMashine.GameStates
{
    public class InGameState : BaseState
    {

    }
}
