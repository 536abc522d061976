// Stand-in for Photon PUN classic's TypedLobby (global namespace): the lobby a room is listed in; null is the
// default lobby, the only one here.
public class TypedLobby
{
}
