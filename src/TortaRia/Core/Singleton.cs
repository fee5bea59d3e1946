/*
 * Gives each component type T one shared instance. Instance finds one in the scene or creates a
 * GameObject for it, and keeps it across scene loads while playing. Awake destroys any later copy,
 * and once quitting starts no new instance is created.
 */
using UnityEngine;

namespace TortaRia.Core
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        /// <summary>
        /// Static fields are separate for each T, so every singleton type has its own instance and
        /// its own quitting flag.
        /// </summary>
        protected static T _Instance;
        static bool m_IsApplicationQuitting = false;

        public static T Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = FindObjectOfType<T>();

                    // Checked after the search, so during shutdown a missing instance yields null
                    // instead of a new GameObject.
                    if (m_IsApplicationQuitting)
                    {
                        return null;
                    }

                    if (_Instance == null)
                    {
                        GameObject go = new GameObject();
                        _Instance = go.AddComponent<T>();
                        go.name = typeof(T).ToString();

                        if (Application.isPlaying)
                        {
                            DontDestroyOnLoad(go);
                        }
                    }                    
                    else if (Application.isPlaying)
                    {
                        DontDestroyOnLoad(_Instance.gameObject);
                    }
                }

                return _Instance;
            }
        }

        void Awake()
        {
            if (_Instance != null && _Instance != this)
            {
                Destroy(gameObject);              
            }
        }

        void OnApplicationQuit()
        {
            m_IsApplicationQuitting = true;
        }

        void OnDestroy()
        {
            // A duplicate destroying itself leaves the instance and the flag alone.
            if (_Instance == this)
            {
                m_IsApplicationQuitting = true;
            }
        }
    }
}
