/// <summary>
/// Two request kinds for lives: sending and requesting. SendLife is zero.
/// </summary>
public enum RequestType
{
    SendLife,
    RequestLife
}
