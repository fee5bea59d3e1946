// Stand-in for the Unity engine (UnityEngine): Debug writes to the console; Application, Screen
// and Input hold what the host or a test sets.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// The context argument is ignored here; in Unity it links the message to that object in
        /// the editor console.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }

    public static class Application
    {
        private static string s_PersistentDataPath;

        public static bool isPlaying
        {
            // Always true in this stub, while Unity returns false in edit mode.
            get { return true; }
        }

        /// <summary>Set by the host or a test; a temporary folder until then.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "revolution-data");
                    Directory.CreateDirectory(s_PersistentDataPath);
                }
                return s_PersistentDataPath;
            }
            set
            {
                s_PersistentDataPath = value;
                Directory.CreateDirectory(value);
            }
        }

        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>Set by Quit; the host's loop ends on it.</summary>
        public static bool IsQuitting { get; private set; }

        /// <summary>
        /// Unlike Unity's Quit, the process keeps running: the first call sets IsQuitting and sends
        /// OnApplicationQuit, and later calls do nothing.
        /// </summary>
        public static void Quit()
        {
            if (!IsQuitting)
            {
                IsQuitting = true;
                EngineLoop.CallOnAll("OnApplicationQuit");
            }
        }

        internal static void Reset()
        {
            IsQuitting = false;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Unity's width and height are read-only and give the real screen; here they start at
        /// fixed values and can be set.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    /// <summary>The pointer, axes, buttons and keys that the host or a test sets.</summary>
    public static class Input
    {
        private static readonly HashSet<string> s_Buttons = new HashSet<string>();
        private static readonly HashSet<string> s_PreviousButtons = new HashSet<string>();
        private static readonly HashSet<string> s_FrameButtons = new HashSet<string>();
        private static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_PreviousKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_FrameKeys = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static int touchCount { get; set; }
        public static bool touchSupported { get; set; }

        public static void SetButton(string buttonName, bool down)
        {
            if (down)
            {
                s_Buttons.Add(buttonName);
            }
            else
            {
                s_Buttons.Remove(buttonName);
            }
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                s_Keys.Add(key);
            }
            else
            {
                s_Keys.Remove(key);
            }
        }

        public static void SetAxis(string axisName, float value)
        {
            s_Axes[axisName] = value;
        }

        internal static void BeginFrame()
        {
            s_PreviousButtons.Clear();
            s_PreviousButtons.UnionWith(s_FrameButtons);
            s_FrameButtons.Clear();
            s_FrameButtons.UnionWith(s_Buttons);
            s_PreviousKeys.Clear();
            s_PreviousKeys.UnionWith(s_FrameKeys);
            s_FrameKeys.Clear();
            s_FrameKeys.UnionWith(s_Keys);
        }

        internal static void Reset()
        {
            s_Buttons.Clear();
            s_PreviousButtons.Clear();
            s_FrameButtons.Clear();
            s_Keys.Clear();
            s_PreviousKeys.Clear();
            s_FrameKeys.Clear();
            s_Axes.Clear();
            mousePosition = Vector3.zero;
            mouseScrollDelta = Vector2.zero;
            touchCount = 0;
            touchSupported = false;
        }

        public static float GetAxis(string axisName)
        {
            float value;
            // A name never set reads 0 here, and GetButton reads false; Unity throws for an axis
            // or button not set up in its input manager.
            return s_Axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static bool GetButton(string buttonName)
        {
            return s_FrameButtons.Contains(buttonName);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return s_FrameButtons.Contains(buttonName) && !s_PreviousButtons.Contains(buttonName);
        }

        public static bool GetButtonUp(string buttonName)
        {
            return !s_FrameButtons.Contains(buttonName) && s_PreviousButtons.Contains(buttonName);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !s_FrameKeys.Contains(key) && s_PreviousKeys.Contains(key);
        }
    }
}
