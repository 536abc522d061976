/// <summary>
/// Simplifies receiver/target definition for events
/// </summary>
public enum ReceiverGroup : byte
{
    /// <summary>
    /// Anyone else but the local peer.
    /// </summary>
    Others = 0,

    /// <summary>
    /// Everyone, including the local peer.
    /// </summary>
    All,

    /// <summary>
    /// The Master Client will receive these events.
    /// </summary>
    MasterClient
}
