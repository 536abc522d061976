// Part of the Photon PUN classic stand-in, not PUN API: how PhotonNetwork reaches the server and the other
// players. OfflineTransport is the one in use: there is no server, so nothing connects and nothing is sent.
using UnityEngine;

internal interface IPunTransport
{
    bool IsConnected { get; }

    // Tries to reach the server; false when there is none.
    bool Connect(string gameVersion);

    // Room operations; the server's answers come back through PhotonNetwork's callbacks.
    void JoinRandomRoom();

    void CreateRoom(string roomName, byte maxPlayers);

    void LeaveRoom();

    // What the local player does that the others in the room must see.
    void SendInstantiate(string prefabName, Vector3 position, Quaternion rotation, int[] viewIds);

    void SendOwnership(int viewId, int ownerId);

    // An RPC for the other players (PhotonNetwork runs the local part of All itself).
    void SendRpc(int viewId, string methodName, PhotonTargets target, object[] parameters);

    // Called once a frame, before Update, to take in what arrived.
    void Service();
}

// No server: connecting fails and the game is alone, so nothing is ever sent.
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

    public void CreateRoom(string roomName, byte maxPlayers)
    {
    }

    public void LeaveRoom()
    {
    }

    public void SendInstantiate(string prefabName, Vector3 position, Quaternion rotation, int[] viewIds)
    {
    }

    public void SendOwnership(int viewId, int ownerId)
    {
    }

    public void SendRpc(int viewId, string methodName, PhotonTargets target, object[] parameters)
    {
    }

    public void Service()
    {
    }
}
