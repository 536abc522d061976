/// <summary>Which kind of Photon (Cloud) Server to connect to.</summary>
public enum ServerConnection
{
    /// <summary>The PUN Master Server manages connections, room-lists, match-making and dispatches them to Game Servers.</summary>
    MasterServer,

    /// <summary>
    /// The PUN Game Server run rooms and room caching. Clients need to join a room to use them.
    /// </summary>
    GameServer,

    /// <summary>
    /// The Photon name server resolves regions and master server addresses before the master
    /// connection is made.
    /// </summary>
    NameServer
}
