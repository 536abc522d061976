// Stand-in for Photon PUN classic's extension methods on Unity types (global namespace).
using UnityEngine;

public static class PunExtensions
{
    public static PhotonView GetPhotonView(this GameObject go)
    {
        return go.GetComponent<PhotonView>();
    }
}
