/*
 * Asset that holds the settings for a build: version entries per store, which texture compressions
 * to use, the bundle identifier, output and keystore locations, the target store, platform and
 * build type, and several flags. OnCreation fills in defaults: ETC2 compression only, a single
 * Google Play entry at version 1.0, that store and the mobile platform as targets, and /Build as
 * the output folder. At runtime BuildInfoController loads the asset and reads the version for the
 * selected store.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TortaRia.Tools
{
    [System.Serializable]
    public class BuildVersionPerStore
    {
        public BuildInfo.StoreType m_Store;
        public string m_BuildVersion;
        public int m_BundleVersion;
        public int m_TestVersion;
    }

    public class BuildInfo : ScriptableObject
    {
        public enum BuildType
        {
            DEBUG,
            TEST,
            RELEASE
        }

        public enum CompressionType
        {
            ETC2,
            ETC,
            ASTC,
            PVRTC,
            ATC,
            DONT_OVERRIDE,
            /// <summary>
            /// COUNT is not a format; it equals the number of entries before it and sets the length
            /// of m_Compressions.
            /// </summary>
            COUNT
        }

        public enum Platform
        {
            MOBILE,
            GEAR_VR,
            VIVE,
            OCULUS,
            UNIVERSAL_MOBILE,
            UNIVERSAL_VR
        }

        public enum StoreType
        {
            GOOGLE_PLAY_STORE,
            GALAXY_APPS_STORE,
            TIZEN_STORE,
            OCULUS,
            STEAM
        }
        
        public List<BuildVersionPerStore> m_StoreVersions;
        /// <summary>
        /// One flag per CompressionType, indexed by the enum's integer value.
        /// </summary>
        public bool[] m_Compressions;
        public string m_BundleIdentifier;
        public string m_BuildLocation;
        public StoreType m_StoreType;
        public Platform m_Platform;
        public BuildType m_BuildType;
        public string m_KeystoreLocation;
        public string m_KeystoreAlias;
        public string m_KeystorePassword;
        public string m_KeystoreAliasPassword;
        public bool m_VRSupported;
        public bool m_Development;
        public bool m_SplitBinary;

        public void OnCreation()
        {
            m_Compressions = new bool[(int)CompressionType.COUNT];
            // Index 0 is ETC2, so that compression starts enabled and all the others start
            // disabled.
            m_Compressions[0] = true;

            m_StoreVersions = new List<BuildVersionPerStore>();
            // The only entry is for Google Play, and m_StoreType is set to match so that a store
            // lookup finds it.
            m_StoreVersions.Add(new BuildVersionPerStore() { m_BuildVersion = "1.0", m_BundleVersion = 0, m_Store = StoreType.GOOGLE_PLAY_STORE });

            m_StoreType = StoreType.GOOGLE_PLAY_STORE;
            m_Platform = Platform.MOBILE;

            m_BuildLocation = @"/Build";
        }
    }
}
