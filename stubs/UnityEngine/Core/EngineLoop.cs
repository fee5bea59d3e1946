// Stand-in for the Unity engine (UnityEngine): the player loop. This class is the one API here
// that Unity does not have: the host and the tests drive frames with it, build scenes and
// register resources.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static readonly Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>();
        private static List<Component> s_Deferred;

        /// <summary>Raised once per frame after every LateUpdate (tweens, video).</summary>
        public static event Action OnFrame;

        /// <summary>Raised by Reset: stand-ins clear their static state.</summary>
        public static event Action OnReset;

        public static int FrameCount { get; private set; }

        /// <summary>
        /// What the game's callbacks threw. As in Unity, an exception is logged and the frame goes
        /// on; tests read this list.
        /// </summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        #region Driving frames

        public static void Step(float deltaTime = 1f / 60f)
        {
            FrameCount++;
            Time.Advance(deltaTime);
            Input.BeginFrame();

            RunStarts();
            // FixedUpdate runs exactly once per Step whatever deltaTime is, and no physics step
            // runs with it. Unity calls FixedUpdate zero or more times a frame to keep
            // Time.fixedDeltaTime.
            foreach (MonoBehaviour mb in Snapshot())
            {
                if (mb.m_Started && mb.isActiveAndEnabled)
                {
                    CallMessage(mb, "FixedUpdate");
                }
            }
            foreach (MonoBehaviour mb in Snapshot())
            {
                if (mb.m_Started && mb.isActiveAndEnabled)
                {
                    CallMessage(mb, "Update");
                }
            }
            Coroutines.Resume(Coroutines.Phase.Update);
            foreach (MonoBehaviour mb in Snapshot())
            {
                if (mb.m_Started && mb.isActiveAndEnabled)
                {
                    CallMessage(mb, "LateUpdate");
                }
            }
            if (OnFrame != null)
            {
                OnFrame();
            }
            // WaitForEndOfFrame coroutines resume here with no rendering before them, while Unity
            // resumes them after the frame is rendered.
            Coroutines.Resume(Coroutines.Phase.EndOfFrame);
            FlushDestroyQueue();
            SceneManager.ProcessPendingLoads();
        }

        /// <summary>Runs frames until the condition holds (checked before each frame) or maxFrames ran; returns whether it holds.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                Step(deltaTime);
            }
            return condition();
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void Run(int frames, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < frames; i++)
            {
                Step(deltaTime);
            }
        }

        /// <summary>Ends every object and clears time, scenes, input and registrations.</summary>
        public static void Reset()
        {
            foreach (GameObject go in new List<GameObject>(AllSceneGameObjects()))
            {
                foreach (Component c in go.m_Components)
                {
                    c.m_Destroyed = true;
                }
                go.m_Destroyed = true;
            }
            foreach (MonoBehaviour mb in Snapshot())
            {
                mb.m_Destroyed = true;
            }
            s_Behaviours.Clear();
            s_PendingStart.Clear();
            s_DestroyQueue.Clear();
            s_SceneBuilders.Clear();
            s_Deferred = null;
            Exceptions.Clear();
            FrameCount = 0;
            Coroutines.Clear();
            Time.Reset();
            Input.Reset();
            Resources.Reset();
            SceneManager.Reset();
            Application.Reset();
            if (OnReset != null)
            {
                OnReset();
            }
        }

        #endregion

        #region Building

        /// <summary>
        /// Runs build with Awake/OnEnable held back until it returns, as a scene's objects get their
        /// serialized fields before any of them wakes.
        /// </summary>
        public static void Build(Action build)
        {
            bool outer = s_Deferred == null;
            if (outer)
            {
                s_Deferred = new List<Component>();
            }
            try
            {
                build();
            }
            finally
            {
                if (outer)
                {
                    List<Component> deferred = s_Deferred;
                    s_Deferred = null;
                    foreach (Component c in deferred)
                    {
                        if (!c.m_Destroyed && c.gameObject.activeInHierarchy)
                        {
                            Wake(c);
                        }
                    }
                }
            }
        }

        /// <summary>Makes a prefab: an object outside every scene that never wakes; Instantiate clones it.</summary>
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            GameObject go = null;
            Build(() =>
            {
                go = new GameObject(name);
                go.MoveToScene(null);
                go.m_IsPrefab = true;
                foreach (Type t in components)
                {
                    go.AddComponent(t);
                }
            });
            return go;
        }

        /// <summary>Registers what a scene holds: loading the scene by name runs build.</summary>
        public static void RegisterScene(string sceneName, Action build)
        {
            s_SceneBuilders[sceneName] = build;
        }

        internal static bool TryGetSceneBuilder(string sceneName, out Action build)
        {
            return s_SceneBuilders.TryGetValue(sceneName, out build);
        }

        /// <summary>Registers an object (a prefab, an asset) that Resources.Load finds under path.</summary>
        public static void RegisterResource(string path, Object asset)
        {
            Resources.Register(path, asset);
        }

        #endregion

        #region Life cycle

        internal static void OnGameObjectCreated(GameObject go)
        {
            go.MoveToScene(SceneManager.ActiveSceneData);
        }

        internal static void OnComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                s_Behaviours.Add(mb);
            }
            if (c.gameObject.IsPrefabTree)
            {
                return;
            }
            if (s_Deferred != null)
            {
                s_Deferred.Add(c);
            }
            else if (c.gameObject.activeInHierarchy)
            {
                Wake(c);
            }
        }

        private static void Wake(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (c is MonoBehaviour)
                {
                    s_PendingStart.Add((MonoBehaviour)c);
                }
                CallMessage(c, "Awake");
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.enabled && !c.m_Destroyed && c.gameObject.activeInHierarchy)
            {
                CallMessage(c, "OnEnable");
            }
        }

        internal static void OnActiveChanged(GameObject go, bool active)
        {
            if (s_Deferred != null || go.IsPrefabTree)
            {
                return;
            }
            List<GameObject> tree = new List<GameObject>();
            CollectActiveChain(go, tree);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (active)
                    {
                        if (g.activeInHierarchy)
                        {
                            Wake(c);
                        }
                    }
                    else
                    {
                        Behaviour b = c as Behaviour;
                        if (c.m_Awoken && b != null && b.enabled)
                        {
                            CallMessage(c, "OnDisable");
                        }
                        if (c is MonoBehaviour)
                        {
                            Coroutines.StopAll((MonoBehaviour)c);
                        }
                    }
                }
            }
        }

        internal static void OnEnabledChanged(Behaviour b, bool enabled)
        {
            if (s_Deferred != null || !b.m_Awoken || b.gameObject == null || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            CallMessage(b, enabled ? "OnEnable" : "OnDisable");
        }

        private static void RunStarts()
        {
            for (int guard = 0; guard < 16 && s_PendingStart.Count > 0; guard++)
            {
                List<MonoBehaviour> pending = new List<MonoBehaviour>(s_PendingStart);
                s_PendingStart.Clear();
                foreach (MonoBehaviour mb in pending)
                {
                    if (mb.m_Destroyed)
                    {
                        continue;
                    }
                    if (!mb.isActiveAndEnabled)
                    {
                        s_PendingStart.Add(mb);
                        continue;
                    }
                    mb.m_Started = true;
                    object result = CallMessage(mb, "Start");
                    if (result is System.Collections.IEnumerator)
                    {
                        mb.StartCoroutine((System.Collections.IEnumerator)result);
                    }
                }
                if (s_PendingStart.TrueForAll(mb => !mb.isActiveAndEnabled))
                {
                    break;
                }
            }
        }

        private static List<MonoBehaviour> Snapshot()
        {
            return new List<MonoBehaviour>(s_Behaviours);
        }

        internal static void CallOnAll(string message)
        {
            foreach (MonoBehaviour mb in Snapshot())
            {
                if (mb.m_Awoken && !mb.m_Destroyed)
                {
                    CallMessage(mb, message);
                }
            }
        }

        internal static void Report(Exception ex)
        {
            Exceptions.Add(ex);
            Debug.LogException(ex);
        }

        internal static MethodInfo FindMessage(Type type, string message)
        {
            Dictionary<string, MethodInfo> byName;
            if (!s_Messages.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                s_Messages[type] = byName;
            }
            MethodInfo method;
            if (!byName.TryGetValue(message, out method))
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                byName[message] = method;
            }
            return method;
        }

        internal static object CallMessage(object target, string message)
        {
            MethodInfo method = FindMessage(target.GetType(), message);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, null);
            }
            catch (TargetInvocationException ex)
            {
                Report(ex.InnerException);
                return null;
            }
        }

        #endregion

        #region Destroy

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void FlushDestroyQueue()
        {
            List<KeyValuePair<Object, float>> due = s_DestroyQueue.FindAll(p => p.Value <= Time.time);
            s_DestroyQueue.RemoveAll(p => p.Value <= Time.time);
            foreach (KeyValuePair<Object, float> pair in due)
            {
                DestroyNow(pair.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null)
            {
                List<GameObject> tree = new List<GameObject>();
                CollectTree(go, tree);
                bool active = go.activeInHierarchy && !go.IsPrefabTree;
                if (active)
                {
                    OnActiveChanged(go, false);
                }
                if (go.transform.parent != null)
                {
                    go.transform.parent.m_Children.Remove(go.transform);
                }
                go.MoveToScene(null);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components)
                    {
                        EndComponent(c);
                    }
                    g.m_Destroyed = true;
                }
            }
            else if (component != null)
            {
                // Destroying a Transform silently does nothing here, while Unity refuses it with a
                // logged error.
                if (component is Transform)
                {
                    return;
                }
                Behaviour b = component as Behaviour;
                if (b != null && b.m_Awoken && b.enabled && b.gameObject.activeInHierarchy)
                {
                    CallMessage(b, "OnDisable");
                }
                EndComponent(component);
                component.gameObject.RemoveComponent(component);
            }
            else
            {
                CallMessage(obj, "OnDisable");
                CallMessage(obj, "OnDestroy");
                obj.m_Destroyed = true;
            }
        }

        private static void EndComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Coroutines.StopAll(mb);
                s_Behaviours.Remove(mb);
            }
            if (c.m_Awoken && !(c is Transform))
            {
                CallMessage(c, "OnDestroy");
            }
            c.m_Destroyed = true;
        }

        private static void CollectActiveChain(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    CollectActiveChain(child.gameObject, list);
                }
            }
        }

        internal static void CollectTree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                CollectTree(child.gameObject, list);
            }
        }

        #endregion

        #region Finding

        internal static IEnumerable<GameObject> AllSceneGameObjects()
        {
            foreach (SceneData scene in SceneManager.LoadedScenes())
            {
                foreach (GameObject root in scene.m_Roots.ToArray())
                {
                    List<GameObject> tree = new List<GameObject>();
                    CollectTree(root, tree);
                    foreach (GameObject go in tree)
                    {
                        if (!go.m_Destroyed)
                        {
                            yield return go;
                        }
                    }
                }
            }
        }

        internal static IEnumerable<Object> AllSceneObjects(Type type)
        {
            foreach (GameObject go in AllSceneGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                    {
                        yield return c;
                    }
                }
            }
        }

        #endregion
    }
}
