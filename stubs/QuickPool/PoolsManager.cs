// Stand-in for the QuickPool object pool (QuickPool): PoolsManager.Spawn/Despawn.
using System.Collections.Generic;
using UnityEngine;

namespace QuickPool
{
    public static class PoolsManager
    {
        // Which prefab each spawned object came from, and the despawned copies of each prefab waiting for reuse.
        private static readonly Dictionary<GameObject, GameObject> s_PrefabOf = new Dictionary<GameObject, GameObject>(ReferenceEqualityComparer.Instance);
        private static readonly Dictionary<GameObject, List<GameObject>> s_Despawned = new Dictionary<GameObject, List<GameObject>>(ReferenceEqualityComparer.Instance);

        static PoolsManager()
        {
            EngineHost.Cleared += () =>
            {
                s_PrefabOf.Clear();
                s_Despawned.Clear();
            };
        }

        // Reuses a despawned copy of the prefab (taken out of its parent) or makes a new one; activates it and sends
        // OnSpawn to its scripts.
        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            GameObject spawned = null;
            if (s_Despawned.TryGetValue(prefab, out var despawned))
            {
                while (despawned.Count > 0 && spawned == null)
                {
                    spawned = despawned[despawned.Count - 1];
                    despawned.RemoveAt(despawned.Count - 1);
                }
            }
            if (spawned != null)
            {
                spawned.transform.SetParent(null, false);
                spawned.transform.position = position;
                spawned.transform.rotation = rotation;
            }
            else
            {
                spawned = Object.Instantiate(prefab, position, rotation);
                s_PrefabOf[spawned] = prefab;
            }
            spawned.SetActive(true);
            EngineHost.SendToGameObject(spawned, "OnSpawn", null);
            return spawned;
        }

        // Sends OnDespawn to the object's scripts and deactivates it for reuse; an object the pool did not make is
        // destroyed.
        public static void Despawn(GameObject spawned)
        {
            if (spawned == null)
            {
                return;
            }
            if (!s_PrefabOf.TryGetValue(spawned, out var prefab))
            {
                Object.Destroy(spawned);
                return;
            }
            if (!s_Despawned.TryGetValue(prefab, out var despawned))
            {
                despawned = new List<GameObject>();
                s_Despawned[prefab] = despawned;
            }
            if (despawned.Contains(spawned))
            {
                return;
            }
            EngineHost.SendToGameObject(spawned, "OnDespawn", null);
            spawned.SetActive(false);
            despawned.Add(spawned);
        }
    }
}
