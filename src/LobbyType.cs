/// <summary>Options for types of lobbies.</summary>
public enum LobbyType : byte
{
    Default = 0,

#pragma warning disable 1591
    /// <summary>
    /// Explicitly 2, not 1. These are fixed codes rather than positions, so keep the numbers.
    /// </summary>
    SqlLobby=2,
#pragma warning restore 1591

    /// <summary>
    /// Unreleased preview feature.
    /// </summary>
    AsyncRandomLobby=3
}
