/*
 * Object pools keyed by an int id and created lazily. Awake registers each inspector entry with
 * only its Resources path. The first GetObjectFromPool for an id loads the prefab, builds the pool
 * under this object and queues the id. Clear destroys every pool created since the last Clear,
 * returns those entries to the unloaded state and unloads unused assets, so the next request
 * rebuilds them.
 */
using TortaRia.Core.ObjectPooling;
using System.Collections.Generic;
using UnityEngine;

namespace Revolution.Game
{
    public class PoolManager : MonoBehaviour
    {
        [SerializeField, PooledPrefabData]
        PooledPrefabs[] m_PrefabsToPool;

        private Dictionary<int, ObjectPoolRes> m_Pools;
        private Queue<int> m_ObjectsToClear;

        void Awake()
        {
            // Capacities match the number of configured prefabs; the collections must exist before
            // CreateUnitPools fills them.
            m_Pools = new Dictionary<int, ObjectPoolRes>(m_PrefabsToPool.Length);
            m_ObjectsToClear = new Queue<int>(m_PrefabsToPool.Length);
            CreateUnitPools();
        }

        /// <summary>
        /// Registers entries without creating any pool; each id can be added only once, because
        /// Dictionary.Add throws on an existing key.
        /// </summary>
        public void CreateUnitPools()
        {
            for (var i = 0; i < m_PrefabsToPool.Length; i++)
            {
                var r = m_PrefabsToPool[i];
                m_Pools.Add(r.m_Id, new ObjectPoolRes() { m_path = r.m_PrefabPath, m_instance = null });
            }
        }

        public BaseInteractableController GetObjectFromPool(int hashCode)
        {
            var poolObject = GetPoolFromObject(hashCode);
            // Takes the object at the origin with identity rotation and casts it with as, so a
            // non-matching type yields null.
            return poolObject.GetObject(Vector3.zero, Quaternion.identity) as BaseInteractableController;
        }

        ObjectPool GetPoolFromObject(int desiredObject)
        {
            // An unregistered id logs an error and returns null.
            if (!m_Pools.ContainsKey(desiredObject))
            {
                Debug.LogError("There is no Object Pool created for " + desiredObject + ". Please, see m_PrefabsToPool list.");
                return null;
            }

            if (m_Pools[desiredObject].m_instance == null)
            {
                var go = Resources.Load(m_Pools[desiredObject].m_path) as GameObject;
                var prefab = go.GetComponent<BaseInteractableController>();
                var pool = ObjectPool.CreatePool(prefab);
                pool.transform.parent = gameObject.transform;

                // ObjectPoolRes is a struct and the dictionary indexer returns a copy, so the
                // entry is replaced whole with the new pool and the same path.
                m_Pools[desiredObject] = new ObjectPoolRes()
                {
                    m_instance = pool,
                    m_path = m_Pools[desiredObject].m_path
                };
                // Queued only when a pool is created, so each live pool appears once in the queue
                // until Clear.
                m_ObjectsToClear.Enqueue(desiredObject);
            }

            return m_Pools[desiredObject].m_instance;
        }
        public void Clear()
        {
            while (m_ObjectsToClear.Count > 0)
            {
                var hashCode = m_ObjectsToClear.Dequeue();
                var objPool = m_Pools[hashCode].m_instance;
                // The entry is reset before its pool is destroyed, so a later request loads the
                // prefab again.
                m_Pools[hashCode] = new ObjectPoolRes() { m_instance = null, m_path = m_Pools[hashCode].m_path };
                Destroy(objPool.gameObject);
            }

            Resources.UnloadUnusedAssets();
        }
        [System.Serializable]
        struct PooledPrefabs
        {
            [PoolEnum]
            public int m_Id;
            public string m_PrefabPath;
        }
        struct ObjectPoolRes
        {
            public string m_path;
            public ObjectPool m_instance;

            public void SetObjectPool(ObjectPool instance)
            {
                m_instance = instance;
            }
        }
    }

}
