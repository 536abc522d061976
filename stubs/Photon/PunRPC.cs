// Stand-in for Photon PUN classic's PunRPC attribute (global namespace): marks a method that PhotonView.RPC may call.
using System;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}
