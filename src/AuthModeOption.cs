/// <summary>
/// Three authentication modes, numbered zero to two in declaration order.
/// </summary>
public enum AuthModeOption
{
    Auth,

    AuthOnce,

    AuthOnceWss
}
