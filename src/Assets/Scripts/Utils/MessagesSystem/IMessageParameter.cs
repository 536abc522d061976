namespace Assets.Scripts.Utils.MessagesSystem
{
    /// <summary>
    /// Marker for every message sent through MessagesManager; listeners filter by the concrete type.
    /// </summary>
    public interface IMessageParameter
    {
    }
}
