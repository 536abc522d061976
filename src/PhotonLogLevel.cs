/// <summary>
/// Defines how much logging is sent to the debugLog.
/// </summary>
public enum PhotonLogLevel
{
    /// <summary>Only errors are logged.</summary>
    ErrorsOnly,

    /// <summary>Some more info, used to find issues with configuration or server connection.</summary>
    Informational,

    /// <summary>Every bit of logging that is available is sent to debugLog. Use with care - this can cause framerate hiccups.</summary>
    Full
}
