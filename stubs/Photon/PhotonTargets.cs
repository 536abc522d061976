// Stand-in for Photon PUN classic's PhotonTargets (global namespace): who receives an RPC.
public enum PhotonTargets
{
    // Everyone in the room, the sender included (at once, locally).
    All = 0,

    // Everyone but the sender.
    Others = 1
}
