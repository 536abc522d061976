// Stand-in for Photon PUN classic's PhotonPlayer (global namespace): a player in the room.
public class PhotonPlayer
{
    internal PhotonPlayer(int actorID, string nickName)
    {
        ID = actorID;
        NickName = nickName;
    }

    public int ID { get; internal set; }

    public string NickName { get; set; }
}
