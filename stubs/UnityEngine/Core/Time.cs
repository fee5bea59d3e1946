// Stand-in for the Unity engine (UnityEngine): game time, advanced only by the frames.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeSinceLevelLoad
        {
            get { return time - s_LevelLoadTime; }
        }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        private static float s_LevelLoadTime;

        /// <summary>
        /// Unlike Unity, the step given is not capped by Time.maximumDeltaTime, so a long frame
        /// passes into deltaTime whole.
        /// </summary>
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            frameCount++;
        }

        internal static void MarkLevelLoad()
        {
            s_LevelLoadTime = time;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = s_LevelLoadTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
