/// <summary>
/// Defines how a PhotonView is contributing to network traffic.
/// </summary>
public enum ViewSynchronization
{
    /// <summary>
    /// Disables network synchronization of this PhotonView.
    /// </summary>
    Off,

    /// <summary>
    /// Sends updates reliably and delta compressed.
    /// </summary>
    ReliableDeltaCompressed,

    /// <summary>
    /// Send updates unreliable.
    /// </summary>
    Unreliable,

    /// <summary>
    /// Sends updates unreliable, only when values changed.
    /// </summary>
    UnreliableOnChange
}
