/// <summary>
/// Defines a PUN specific mode for join operations.
/// </summary>
public enum JoinMode : byte
{
    /// <summary>
    /// Plain join.
    /// </summary>
    Default,

    /// <summary>
    /// defines "create room if needed", which is used for PhotonNetwork.JoinOrCreateRoom()
    /// </summary>
    CreateIfNotExists,

    /// <summary>
    /// defines "join or rejoin"
    /// </summary>
    JoinOrRejoin,

    /// <summary>
    /// defines "rejoin only"
    /// </summary>
    RejoinOnly,
}
