// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes built from what the host or a
// test registered under their name; loading one ends the objects of the last one.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal int m_FramesLeft;
        internal Action m_OnComplete;
        private bool m_IsDone;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public float progress { get; internal set; }

        internal void Complete()
        {
            if (m_OnComplete != null)
            {
                m_OnComplete();
            }
            progress = 1f;
            m_IsDone = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    internal class SceneData
    {
        public string m_Name;
        public readonly List<GameObject> m_Roots = new List<GameObject>();
    }

    public struct Scene
    {
        private readonly SceneData m_Data;

        internal Scene(SceneData data)
        {
            m_Data = data;
        }

        public string name
        {
            get { return m_Data != null ? m_Data.m_Name : null; }
        }

        public GameObject[] GetRootGameObjects()
        {
            return m_Data != null ? m_Data.m_Roots.ToArray() : new GameObject[0];
        }
    }

    public static class SceneManager
    {
        /// <summary>
        /// Every async load here waits this many frames whatever the scene: progress goes 0.3, 0.6,
        /// 0.9, then the load runs on the next processed frame; in Unity the wait is the real
        /// loading time.
        /// </summary>
        private const int LOAD_FRAMES = 3;

        private static SceneData s_Active = new SceneData { m_Name = "" };
        private static SceneData s_DontDestroy = new SceneData { m_Name = "DontDestroyOnLoad" };
        private static readonly List<AsyncOperation> s_Pending = new List<AsyncOperation>();

        internal static SceneData ActiveSceneData
        {
            get { return s_Active; }
        }

        internal static SceneData DontDestroyScene
        {
            get { return s_DontDestroy; }
        }

        internal static List<SceneData> LoadedScenes()
        {
            // Only the active and DontDestroyOnLoad scenes exist here; Unity can hold several
            // scenes loaded additively.
            return new List<SceneData> { s_Active, s_DontDestroy };
        }

        public static Scene GetActiveScene()
        {
            return new Scene(s_Active);
        }

        public static void LoadScene(string sceneName)
        {
            AsyncOperation op = LoadSceneAsync(sceneName);
            op.m_FramesLeft = 0;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Action build;
            if (!EngineLoop.TryGetSceneBuilder(sceneName, out build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            op.m_FramesLeft = LOAD_FRAMES;
            op.m_OnComplete = () => Load(sceneName, build);
            s_Pending.Add(op);
            return op;
        }

        private static void Load(string sceneName, Action build)
        {
            foreach (GameObject root in s_Active.m_Roots.ToArray())
            {
                Object.DestroyImmediate(root);
            }
            s_Active = new SceneData { m_Name = sceneName };
            Time.MarkLevelLoad();
            EngineLoop.Build(build);
        }

        internal static void ProcessPendingLoads()
        {
            foreach (AsyncOperation op in s_Pending.ToArray())
            {
                if (op.m_FramesLeft > 0)
                {
                    op.m_FramesLeft--;
                    op.progress = 0.9f * (LOAD_FRAMES - op.m_FramesLeft) / LOAD_FRAMES;
                }
                else
                {
                    s_Pending.Remove(op);
                    op.Complete();
                }
            }
        }

        internal static void Reset()
        {
            s_Pending.Clear();
            s_Active = new SceneData { m_Name = "" };
            s_DontDestroy = new SceneData { m_Name = "DontDestroyOnLoad" };
        }
    }
}
