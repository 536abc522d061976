using System;
using UnityEngine;

namespace Purchases
{
    /// <summary>
    /// One weapon: its id, the prefab a fighter equips, and whether its tutorial was finished.
    /// </summary>
    [Serializable]
    public class WeaponData
    {
        public string Id;
        public GameObject Prefab;
        public bool TutorialCompleted;
    }
}
