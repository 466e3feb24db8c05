// Stand-in for the LoopScrollRect library's object pool (SG.ResourceManager), written for this
// project: only the members the game's scripts use, running on the UnityEngine stand-in.
using System.Collections.Generic;
using UnityEngine;

namespace SG
{
    public enum PoolInflationType
    {
        INCREMENT,
        DOUBLE,
    }

    /// <summary>
    /// Pools of GameObjects by name. Pooled objects are inactive children of their pool's object,
    /// itself a child of this singleton's object.
    /// </summary>
    public class ResourceManager : MonoBehaviour
    {
        private class Pool
        {
            public GameObject prefab;
            public GameObject root;
            public PoolInflationType inflation;
            public int created;
            public bool destroyed;
            public readonly Stack<GameObject> available = new Stack<GameObject>();
        }

        private static ResourceManager instance;

        private readonly Dictionary<string, Pool> pools = new Dictionary<string, Pool>();
        // Keyed by reference, so objects destroyed meanwhile stay distinct keys.
        private readonly Dictionary<GameObject, Pool> owners = new Dictionary<GameObject, Pool>(ReferenceEqualityComparer.Instance);

        /// <summary>
        /// The singleton, created on its own GameObject when missing or destroyed.
        /// </summary>
        public static ResourceManager Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("ResourceManager");
                    instance = go.AddComponent<ResourceManager>();
                    DontDestroyOnLoad(go);
                }
                return instance;
            }
        }

        private void Awake()
        {
            if (instance == null)
                instance = this;
        }

        /// <summary>
        /// Creates the pool with size objects, or for an existing name keeps it and takes the new
        /// prefab.
        /// </summary>
        public void InitPool(string poolName, GameObject prefab, int size, PoolInflationType type = PoolInflationType.DOUBLE)
        {
            Pool pool;
            if (pools.TryGetValue(poolName, out pool))
            {
                pool.prefab = prefab;
                pool.inflation = type;
                return;
            }
            pool = new Pool();
            pool.prefab = prefab;
            pool.inflation = type;
            pool.root = new GameObject("Pool_" + poolName);
            pool.root.transform.SetParent(transform, false);
            pools[poolName] = pool;
            AddObjects(pool, Mathf.Max(1, size));
        }

        public GameObject GetObjectFromPool(string poolName, bool autoActive = true)
        {
            Pool pool;
            if (!pools.TryGetValue(poolName, out pool))
            {
                Debug.LogError("[ResourceManager] no pool named " + poolName);
                return null;
            }
            GameObject go = TakeAvailable(pool);
            if (go == null)
            {
                AddObjects(pool, pool.inflation == PoolInflationType.DOUBLE ? Mathf.Max(1, pool.created) : 1);
                go = TakeAvailable(pool);
            }
            if (go == null)
                return null;
            go.transform.SetParent(null, false);
            if (autoActive)
                go.SetActive(true);
            return go;
        }

        public void ReturnObjectToPool(GameObject go)
        {
            if (go == null)
                return;
            Pool pool;
            if (!owners.TryGetValue(go, out pool))
            {
                Debug.LogError("[ResourceManager] " + go.name + " is not from a pool");
                return;
            }
            if (pool.destroyed)
            {
                Destroy(go);
                return;
            }
            go.SetActive(false);
            go.transform.SetParent(pool.root.transform, false);
            if (!pool.available.Contains(go))
                pool.available.Push(go);
        }

        /// <summary>
        /// Destroys the pool's object and the objects in it. Objects handed out are destroyed when
        /// they are returned.
        /// </summary>
        public void DestroyPool(string poolName)
        {
            Pool pool;
            if (!pools.TryGetValue(poolName, out pool))
                return;
            pools.Remove(poolName);
            pool.destroyed = true;
            pool.available.Clear();
            Destroy(pool.root);
        }

        private void AddObjects(Pool pool, int count)
        {
            if (pool.prefab == null)
            {
                Debug.LogError("[ResourceManager] pool has no prefab");
                return;
            }
            for (int i = 0; i < count; i++)
            {
                GameObject go = Instantiate(pool.prefab, pool.root.transform);
                go.name = pool.prefab.name;
                go.SetActive(false);
                owners[go] = pool;
                pool.available.Push(go);
                pool.created++;
            }
        }

        private GameObject TakeAvailable(Pool pool)
        {
            while (pool.available.Count > 0)
            {
                GameObject go = pool.available.Pop();
                if (go != null)
                    return go;
            }
            return null;
        }
    }
}
