// Part of the Photon PUN classic stand-in, not PUN API: how PhotonNetwork reaches the server and the other
// players. OfflineTransport is the one in use: there is no server, so nothing connects and nothing is sent.
internal interface IPunTransport
{
    bool IsConnected { get; }

    // Tries to reach the server; false when there is none.
    bool Connect(string gameVersion);

    // Asks the server for a room; the answer comes back through PhotonNetwork's callbacks.
    void JoinRandomRoom();

    void LeaveRoom();

    // Sends an RPC to the other players in the room (PhotonNetwork runs the local part of All itself).
    void SendRpc(int viewId, string methodName, PhotonTargets target, object[] parameters);

    // Called once a frame, before Update, to take in what arrived.
    void Service();
}

// No server: connecting fails and the game is alone.
internal sealed class OfflineTransport : IPunTransport
{
    public bool IsConnected => false;

    public bool Connect(string gameVersion)
    {
        return false;
    }

    public void JoinRandomRoom()
    {
    }

    public void LeaveRoom()
    {
    }

    public void SendRpc(int viewId, string methodName, PhotonTargets target, object[] parameters)
    {
    }

    public void Service()
    {
    }
}
