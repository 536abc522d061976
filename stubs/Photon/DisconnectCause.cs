// Stand-in for Photon PUN classic's DisconnectCause (global namespace): why connecting failed.
public enum DisconnectCause
{
    // The server could not be reached.
    ExceptionConnect = 1023
}
