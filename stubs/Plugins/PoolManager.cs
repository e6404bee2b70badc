// Stand-in for the PoolManager plug-in (PathologicalGames): only the members the game calls.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        // Every SpawnPool by its poolName; a pool registers itself in Awake.
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        // Each instance this pool made, with the prefab it was made from.
        private Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
        private List<Transform> despawned = new List<Transform>();

        void Awake()
        {
            if (string.IsNullOrEmpty(poolName))
                poolName = name;
            PoolManager.Pools[poolName] = this;
        }

        public Transform Spawn(Transform prefab)
        {
            Transform inst = null;
            for (int i = 0; i < despawned.Count; i++)
            {
                if (despawned[i] != null && prefabOf[despawned[i]] == prefab)
                {
                    inst = despawned[i];
                    despawned.RemoveAt(i);
                    break;
                }
            }
            if (inst == null)
            {
                GameObject go = (GameObject)Object.Instantiate(prefab.gameObject);
                inst = go.transform;
                prefabOf[inst] = prefab;
            }
            inst.parent = transform;
            // Unlike the PoolManager plug-in, which sends OnSpawned to the spawned instance, this
            // stub sends no message.
            inst.gameObject.SetActive(true);
            return inst;
        }

        public void Despawn(Transform instance)
        {
            // Unlike the plug-in, which sends OnDespawned to the instance, this stub only
            // deactivates it.
            instance.gameObject.SetActive(false);
            if (!prefabOf.ContainsKey(instance))
                return;
            instance.parent = transform;
            if (!despawned.Contains(instance))
                despawned.Add(instance);
        }
    }
}
