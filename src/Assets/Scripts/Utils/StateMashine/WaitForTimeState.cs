namespace Assets.Scripts.Utils.StateMashine
{
    /// <summary>
    /// Marker state type; behaviour comes from the delegates set by its owner.
    /// </summary>
    public class WaitForTimeState : BaseState
    {

    }
}
