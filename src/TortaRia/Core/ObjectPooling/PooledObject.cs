/*
 * Component for pooled prefabs and their copies. Create, called on the prefab, makes the prefab's
 * pool on first use, and Destroy returns a copy to that pool.
 */
using UnityEngine;

namespace TortaRia.Core.ObjectPooling
{
    public class PooledObject : MonoBehaviour
    {
        public ObjectPool Pool { get; set; }

        public T Create<T>(Vector3 position, Quaternion rotation, Transform parent = null) where T : PooledObject
        {
            if(Pool == null)
            {
                Pool = ObjectPool.CreatePool(this);
            }

            return Pool.GetObject(position, rotation, parent) as T;
        }

        public void Destroy()
        {
            if(Pool != null)
            {
                // Iterating backwards keeps the indices valid, since each returned child is
                // reparented to its pool and leaves this transform.
                for (int i = transform.childCount - 1; i >= 0; i--)
                {
                    PooledObject obj = transform.GetChild(i).GetComponent<PooledObject>();

                    if(obj != null)
                    {
                        obj.Destroy();
                    }
                }

                Pool.Destroy(this);
            }
            else
            {
                // With no pool, Unity's Destroy removes the object.
                Destroy(gameObject);
            }
        }
    }
}
