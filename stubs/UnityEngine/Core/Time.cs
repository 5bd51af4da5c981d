// Stand-in for UnityEngine.Time: a fixed frame time set by the player (plain stand-in of the Unity engine).
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Seconds of one frame (setting UNITY_FRAME_TIME in the player).</summary>
        public static float frameTime = 0.02f;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedTime { get; internal set; }
        static float s_DeltaTime;
        internal static bool inFixedStep;

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : s_DeltaTime; }
        }

        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }

        /// <summary>
        /// Sums the fixed frame times, unlike Unity, which gives real elapsed seconds since
        /// startup.
        /// </summary>
        public static float realtimeSinceStartup
        {
            get { return unscaledTime; }
        }

        internal static void BeginFrame()
        {
            frameCount++;
            unscaledDeltaTime = frameTime;
            s_DeltaTime = frameTime * timeScale;
            time += s_DeltaTime;
            unscaledTime += unscaledDeltaTime;
        }

        internal static void Reset()
        {
            time = 0f;
            unscaledTime = 0f;
            fixedTime = 0f;
            s_DeltaTime = 0f;
            unscaledDeltaTime = 0f;
            timeScale = 1f;
        }
    }
}
