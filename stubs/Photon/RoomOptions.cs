// Stand-in for Photon PUN classic's RoomOptions (global namespace): settings of a room to create.
public class RoomOptions
{
    // 0: no limit.
    public byte MaxPlayers;
}
