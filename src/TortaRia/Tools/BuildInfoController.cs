/*
 * Keeps one object alive across scene loads that loads the BuildInfo asset from Resources by its
 * type name. It reports the build version listed for the currently selected store.
 */
using UnityEngine;

namespace TortaRia.Tools
{
    public class BuildInfoController : MonoBehaviour
    {
        [HideInInspector]
        public BuildInfo m_BuildInfo;

        static BuildInfoController m_Instance;

        public static BuildInfoController Instance { get { return m_Instance; }
                                                     // The setter is empty, so assignments to Instance
                                                     // are ignored.
                                                     set { } }

        void Awake()
        {
            // Each Awake overwrites the static reference, so the instance that woke last is the
            // one returned.
            m_Instance = this;
            m_BuildInfo = Resources.Load<BuildInfo>(typeof(BuildInfo).Name);
            DontDestroyOnLoad(gameObject);
        }

        public string GetBuildVersion()
        {
            // Returns the version of the first entry whose store matches m_StoreType.
            return m_BuildInfo.m_StoreVersions.Find(item => item.m_Store == m_BuildInfo.m_StoreType).m_BuildVersion;
        }
    }
}
