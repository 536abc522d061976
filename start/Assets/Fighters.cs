using UnityEngine;

namespace GameHost
{
    // The fighter prefabs: one per character, named as the character's prefab (also its Photon Resources path).
    public static class Fighters
    {
        public static GameObject Build(string prefabName)
        {
            return Make.Prefab(prefabName);
        }
    }
}
