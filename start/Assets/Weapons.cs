using UnityEngine;

namespace GameHost
{
    // The weapon prefabs, each with its projectile, mover and skills.
    public static class Weapons
    {
        public static GameObject Build(string weaponId)
        {
            return Make.Prefab(weaponId);
        }
    }
}
