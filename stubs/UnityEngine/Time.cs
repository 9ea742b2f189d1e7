// Stand-in for UnityEngine.Time (Unity engine): frame clock advanced by HeadlessEngine.Step. realtimeSinceStartup is the sum
// of the unscaled frame times given to Step (a virtual clock, so runs are repeatable).
namespace UnityEngine
{
    public sealed class Time
    {
        static float s_Time, s_DeltaTime, s_UnscaledTime, s_UnscaledDeltaTime, s_Realtime, s_TimeSinceLevelLoad;
        static int s_FrameCount;
        static float s_TimeScale = 1f;
        internal static float s_FixedAccumulator, s_FixedTime;

        public static float time { get { return s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static float unscaledTime { get { return s_UnscaledTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        /// <summary>
        /// Returns the raw frame delta with no smoothing, unlike Unity, which smooths it over
        /// recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return s_DeltaTime; } }
        public static float realtimeSinceStartup { get { return s_Realtime; } }
        public static float timeSinceLevelLoad { get { return s_TimeSinceLevelLoad; } }
        public static int frameCount { get { return s_FrameCount; } }
        public static int renderedFrameCount { get { return s_FrameCount; } }
        public static float fixedTime { get { return s_FixedTime; } }
        public static float fixedDeltaTime { get; set; }
        public static float maximumDeltaTime { get; set; }
        public static int captureFramerate { get; set; }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }

        static Time() { fixedDeltaTime = 0.02f; maximumDeltaTime = 0.3333333f; }

        internal static void Advance(float unscaled)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = unscaled;
            s_UnscaledTime += unscaled;
            s_Realtime += unscaled;
            // The scaled delta is not capped by maximumDeltaTime here, unlike Unity, where
            // deltaTime never exceeds that value.
            s_DeltaTime = unscaled * s_TimeScale;
            s_Time += s_DeltaTime;
            s_TimeSinceLevelLoad += s_DeltaTime;
        }

        internal static void LevelLoaded() { s_TimeSinceLevelLoad = 0f; }

        internal static void ResetClock()
        {
            s_Time = s_DeltaTime = s_UnscaledTime = s_UnscaledDeltaTime = s_Realtime = s_TimeSinceLevelLoad = 0f;
            s_FrameCount = 0;
            s_TimeScale = 1f;
            s_FixedAccumulator = s_FixedTime = 0f;
            fixedDeltaTime = 0.02f;
        }
    }
}
