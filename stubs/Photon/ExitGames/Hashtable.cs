// Stand-in for Photon's ExitGames.Client.Photon.Hashtable: the properties of players and rooms.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        // A missing key reads as null, as in Photon's Hashtable.
        public new object this[object key]
        {
            get { return TryGetValue(key, out var value) ? value : null; }
            set { base[key] = value; }
        }
    }
}
