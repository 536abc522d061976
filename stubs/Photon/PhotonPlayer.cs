// Stand-in for Photon PUN classic's PhotonPlayer (global namespace): a player in the room.
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    internal PhotonPlayer(int actorID, string nickName)
    {
        ID = actorID;
        NickName = nickName;
    }

    public int ID { get; internal set; }

    public string NickName { get; set; }

    public Hashtable CustomProperties { get; } = new Hashtable();

    // Merges the given properties (a null value removes the key). The others learn the local player's properties
    // when it joins a room.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (var pair in propertiesToSet)
        {
            if (pair.Value == null)
            {
                CustomProperties.Remove(pair.Key);
            }
            else
            {
                CustomProperties[pair.Key] = pair.Value;
            }
        }
    }
}
