// Stand-in for Photon PUN classic's PhotonView (global namespace): a networked object's id, owner and RPCs.
using UnityEngine;

public class PhotonView : MonoBehaviour
{
    // Saved with the object, as the editor saves scene objects' ids; a prefab has 0, and PhotonNetwork.Instantiate
    // gives its copies fresh ids.
    [SerializeField]
    private int _viewId;

    // The owning player's id (0: a scene object, owned by the master client).
    internal int ownerId;

    public int viewID
    {
        get { return _viewId; }
        set
        {
            var old = _viewId;
            _viewId = value;
            PhotonNetwork.RegisterView(this, old);
        }
    }

    // Outside a room there is nobody else, so every view is the local player's.
    public bool isMine
    {
        get
        {
            if (!PhotonNetwork.inRoom)
            {
                return true;
            }
            return ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID;
        }
    }

    public static PhotonView Find(int viewID)
    {
        return PhotonNetwork.FindView(viewID);
    }

    private void Awake()
    {
        PhotonNetwork.RegisterView(this, 0);
    }

    private void OnDestroy()
    {
        if (PhotonNetwork.FindView(_viewId) == this)
        {
            viewID = 0;
        }
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, target, parameters);
    }

    public void TransferOwnership(PhotonPlayer newOwner)
    {
        PhotonNetwork.TransferOwnership(this, newOwner.ID);
    }
}
