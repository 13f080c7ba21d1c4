// Stand-in for the PathologicalGames PoolManager plugin: named pools that reuse despawned instances of their prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    /// <summary>
    /// Every awake SpawnPool, by pool name.
    /// </summary>
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string key]
        {
            get { return pools[key]; }
        }

        public bool ContainsKey(string poolName)
        {
            return pools.ContainsKey(poolName);
        }

        /// <summary>
        /// Creates a GameObject named poolName + "Pool" holding a new, empty SpawnPool.
        /// </summary>
        public SpawnPool Create(string poolName)
        {
            GameObject owner = new GameObject(poolName + "Pool");
            return owner.AddComponent<SpawnPool>();
        }

        internal void Add(SpawnPool pool)
        {
            pools[pool.poolName] = pool;
        }

        internal void Remove(SpawnPool pool)
        {
            SpawnPool registered;
            if (pools.TryGetValue(pool.poolName, out registered) && registered == pool)
            {
                pools.Remove(pool.poolName);
            }
        }
    }

    /// <summary>
    /// The instances of one prefab that a SpawnPool has made, spawned or waiting for reuse.
    /// </summary>
    [Serializable]
    public class PrefabPool
    {
        public Transform prefab;

        internal List<Transform> spawned = new List<Transform>();
        internal List<Transform> despawned = new List<Transform>();

        public PrefabPool()
        {
        }

        public PrefabPool(Transform prefab)
        {
            this.prefab = prefab;
        }
    }

    /// <summary>
    /// A named pool. It registers in PoolManager.Pools when it wakes (named after its GameObject,
    /// less a "Pool" suffix, when poolName is empty) and leaves when destroyed. Instances live
    /// under group, are activated on spawn and deactivated on despawn, and get OnSpawned and
    /// OnDespawned messages.
    /// </summary>
    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        public List<PrefabPool> _perPrefabPoolOptions = new List<PrefabPool>();

        public Transform group { get; private set; }

        /// <summary>
        /// Despawns per instance, so a delayed despawn is dropped when the instance was despawned
        /// (and perhaps spawned again) while it waited.
        /// </summary>
        readonly Dictionary<Transform, int> despawnCounts = new Dictionary<Transform, int>();

        void Awake()
        {
            if (string.IsNullOrEmpty(poolName))
            {
                poolName = gameObject.name.EndsWith("Pool") ? gameObject.name.Substring(0, gameObject.name.Length - 4) : gameObject.name;
            }
            group = transform;
            PoolManager.Pools.Add(this);
        }

        void OnDestroy()
        {
            PoolManager.Pools.Remove(this);
        }

        /// <summary>
        /// A prefab not yet in this pool gets its own prefab pool.
        /// </summary>
        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            PrefabPool prefabPool = _perPrefabPoolOptions.Find(p => p.prefab == prefab.transform);
            if (prefabPool == null)
            {
                prefabPool = new PrefabPool(prefab.transform);
                _perPrefabPoolOptions.Add(prefabPool);
            }
            return Spawn(prefabPool, pos, rot);
        }

        /// <summary>
        /// Null when no prefab of that name is in this pool.
        /// </summary>
        public Transform Spawn(string prefabName)
        {
            return Spawn(prefabName, Vector3.zero, Quaternion.identity);
        }

        public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot)
        {
            PrefabPool prefabPool = _perPrefabPoolOptions.Find(p => p.prefab != null && p.prefab.name == prefabName);
            return prefabPool == null ? null : Spawn(prefabPool, pos, rot);
        }

        Transform Spawn(PrefabPool prefabPool, Vector3 pos, Quaternion rot)
        {
            prefabPool.despawned.RemoveAll(t => t == null);
            Transform instance;
            if (prefabPool.despawned.Count > 0)
            {
                instance = prefabPool.despawned[prefabPool.despawned.Count - 1];
                prefabPool.despawned.RemoveAt(prefabPool.despawned.Count - 1);
            }
            else
            {
                instance = ((GameObject)Instantiate(prefabPool.prefab.gameObject)).transform;
            }
            instance.parent = group;
            instance.position = pos;
            instance.rotation = rot;
            instance.gameObject.SetActive(true);
            prefabPool.spawned.Add(instance);
            instance.gameObject.SendMessage("OnSpawned");
            return instance;
        }

        /// <summary>
        /// Only instances this pool has spawned and not yet despawned are taken back.
        /// </summary>
        public void Despawn(Transform instance)
        {
            PrefabPool prefabPool = _perPrefabPoolOptions.Find(p => p.spawned.Contains(instance));
            if (prefabPool == null)
            {
                Debug.LogError(instance.name + " was not spawned by pool " + poolName);
                return;
            }
            prefabPool.spawned.Remove(instance);
            prefabPool.despawned.Add(instance);
            despawnCounts[instance] = despawnCounts.GetValueOrDefault(instance) + 1;
            instance.gameObject.SendMessage("OnDespawned");
            instance.parent = group;
            instance.gameObject.SetActive(false);
        }

        public void Despawn(Transform instance, float seconds)
        {
            StartCoroutine(DespawnAfter(instance, seconds, despawnCounts.GetValueOrDefault(instance)));
        }

        IEnumerator DespawnAfter(Transform instance, float seconds, int despawnCount)
        {
            yield return new WaitForSeconds(seconds);
            if (despawnCounts.GetValueOrDefault(instance) == despawnCount)
            {
                Despawn(instance);
            }
        }
    }
}
