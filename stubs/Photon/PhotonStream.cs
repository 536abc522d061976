// Stand-in for Photon PUN classic's PhotonStream (global namespace): the data of OnPhotonSerializeView, which no
// script of the game implements, so it carries nothing here.
public class PhotonStream
{
}
