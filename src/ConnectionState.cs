/// <summary>
/// Connection lifecycle states. Disconnected is zero, so it is the default.
/// </summary>
public enum ConnectionState
{

    Disconnected,

    Connecting,
    Connected,
    Disconnecting,

    InitializingApplication
}
