// Stand-in for Unity's UnityEngine.Time: follows the frames that Engine.Step advances.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_UnscaledTime, s_FixedTime;
        internal static float s_DeltaTime, s_UnscaledDeltaTime, s_TimeScale = 1f, s_FixedDeltaTime = 0.02f;
        internal static int s_FrameCount;
        internal static bool s_InFixed;

        // Inside FixedUpdate and the fixed step, time and deltaTime are the fixed ones, as in the engine.
        public static float time => (float)(s_InFixed ? s_FixedTime : s_Time);
        public static float unscaledTime => (float)s_UnscaledTime;
        public static float deltaTime => s_InFixed ? s_FixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime => s_InFixed ? s_FixedDeltaTime : s_UnscaledDeltaTime;
        public static float fixedTime => (float)s_FixedTime;
        public static float fixedDeltaTime { get => s_FixedDeltaTime; set => s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = value < 0 ? 0 : value; }
        public static int frameCount => s_FrameCount;

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_FixedTime = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0; s_TimeScale = 1f; s_FixedDeltaTime = 0.02f; s_FrameCount = 0; s_InFixed = false;
        }
    }
}
