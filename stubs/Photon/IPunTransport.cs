// Part of the Photon PUN classic stand-in, not PUN API: how PhotonNetwork reaches the server and the other
// players. RelayTransport talks to the relay server (stubs/PhotonServer); OfflineTransport is the state without a
// server: nothing connects and nothing is sent.
using UnityEngine;

internal interface IPunTransport
{
    // Signed in to the server.
    bool IsConnected { get; }

    // Room operations; the server's answers come back through PhotonNetwork's handlers during Service.
    void JoinRandomRoom(PhotonPlayer player);

    void CreateRoom(string roomName, byte maxPlayers, PhotonPlayer player);

    void LeaveRoom();

    // What the local player does that the others in the room must see.
    void SendInstantiate(string prefabName, Vector3 position, Quaternion rotation, int[] viewIds);

    void SendOwnership(int viewId, int ownerId);

    // An RPC for the other players (PhotonNetwork runs the local part of All itself).
    void SendRpc(int viewId, string methodName, object[] parameters);

    // Called once a frame, before Update, to take in what arrived.
    void Service();

    // Drops the connection.
    void Close();
}

// No server: nothing connects and the game is alone, so nothing is ever sent.
internal sealed class OfflineTransport : IPunTransport
{
    public bool IsConnected => false;

    public void JoinRandomRoom(PhotonPlayer player)
    {
    }

    public void CreateRoom(string roomName, byte maxPlayers, PhotonPlayer player)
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

    public void SendRpc(int viewId, string methodName, object[] parameters)
    {
    }

    public void Service()
    {
    }

    public void Close()
    {
    }
}
