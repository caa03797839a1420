// Stand-in for Unity's Time: advanced only by the host's frame steps.
namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;
        static float levelLoadTime;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// In this stub this is the raw deltaTime; Unity smooths it over recent frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        /// <summary>
        /// This stub advances the value only by frame steps. Unity reads the real clock, so its
        /// value changes even within a frame.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get => scale; set => scale = Mathf.Max(0f, value); }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            deltaTime = Mathf.Min(dt, maximumDeltaTime) * scale;
        }
        internal static void BeginFixed()
        {
            fixedTime += fixedDeltaTime;
            time = fixedTime;
            deltaTime = fixedDeltaTime;
        }
        internal static void EndFixed(float target, float frameDelta)
        {
            time = target;
            deltaTime = frameDelta;
        }
        internal static void LevelLoaded() => levelLoadTime = time;
        internal static void ResetClock()
        {
            time = deltaTime = unscaledDeltaTime = unscaledTime = fixedTime = realtimeSinceStartup = levelLoadTime = 0f;
            frameCount = 0;
            scale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
