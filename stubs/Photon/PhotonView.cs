// Stand-in for Photon PUN classic's PhotonView (global namespace): a networked object's id, owner and RPCs.
using UnityEngine;

public class PhotonView : MonoBehaviour
{
    private int _viewId;

    // The owning player's id (0: a scene object, owned by the master client).
    public int ownerId;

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
        // Scene objects get their id here (the editor's job in Unity); PhotonNetwork.Instantiate sets its own.
        if (_viewId == 0 && !PhotonNetwork.s_Instantiating)
        {
            viewID = PhotonNetwork.AllocateSceneViewId();
        }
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
