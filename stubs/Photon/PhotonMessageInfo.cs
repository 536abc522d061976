// Stand-in for Photon PUN classic's PhotonMessageInfo (global namespace): who sent a message and when; only named
// by IPunObservable here.
public struct PhotonMessageInfo
{
}
