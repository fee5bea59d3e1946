/*
 * Pools inactive copies of one prefab on a stack under this object. GetObject pops and activates a
 * copy, or instantiates a new one when the stack is empty, and Destroy deactivates a copy and
 * pushes it back. Copies are reused last-in, first-out.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TortaRia.Core.ObjectPooling
{
    public class ObjectPool : MonoBehaviour
    {
        public PooledObject m_Prefab;
        private Stack<PooledObject> m_Pool = new Stack<PooledObject>();
        public int m_Size;

        private void Awake()
        {
            // CreatePool adds this component before it sets the prefab, so this Awake sees null
            // and skips; CreatePool then preallocates by itself.
            if(m_Prefab != null)
            {
                Preallocate();
            }
        }

        private void Preallocate()
        {
            if (m_Pool.Count > 0)
            {
                Debug.LogWarning("Preallocate should be only called once per pool.");
            }

            // With m_Size 3 this makes three inactive children; a pool made by CreatePool keeps
            // m_Size 0 and preallocates none.
            for(int i=0; i<m_Size;i++)
            {
                PooledObject newObj = Instantiate(m_Prefab);
                newObj.gameObject.SetActive(false);
                newObj.transform.SetParent(transform);
                m_Pool.Push(newObj);
            }
        }

        public static ObjectPool CreatePool(PooledObject prefab)
        {
            GameObject obj = new GameObject(prefab.name + "Pool");

            ObjectPool newPool = obj.AddComponent<ObjectPool>();            
            newPool.m_Prefab = prefab;

            newPool.Preallocate();

            return newPool;
        }

        public PooledObject GetObject(Vector3 position, Quaternion rotation, Transform parent = null)
        {
            PooledObject pooledObj = null;

            if (m_Pool.Count > 0)
            {
                pooledObj = m_Pool.Pop();
                pooledObj.gameObject.SetActive(true);
            }
            else
            {
                pooledObj = Instantiate(m_Prefab);            
            }

            // Set for both new and reused copies, so PooledObject.Destroy sends each one back
            // here.
            pooledObj.Pool = this;            
            pooledObj.transform.position = position;
            pooledObj.transform.rotation = rotation;

            if (parent == null)
            {
                parent = transform;
            }

            pooledObj.transform.SetParent(parent);

            return pooledObj;
        }

        public void Destroy(PooledObject obj)
        {
            // Reparenting first groups returned copies under the pool again, whatever parent
            // GetObject gave them.
            obj.transform.SetParent(transform);
            obj.gameObject.SetActive(false);
            m_Pool.Push(obj);
        }
    }
}
