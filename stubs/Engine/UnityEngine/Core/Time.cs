// Stand-in for the Unity engine's Time (outside code): the clocks of the frame loop, which runs at a fixed 1/60 s.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameLength = 1f / 60f;

        static float s_TimeScale = 1f;
        internal static float s_Time;
        internal static float s_UnscaledTime;
        internal static float s_FixedTime;
        internal static float s_RealtimeSinceStartup;
        internal static int s_FrameCount;
        internal static bool s_InFixedUpdate;

        public static float time
        {
            get { return s_InFixedUpdate ? s_FixedTime : s_Time; }
        }

        /// <summary>
        /// Both deltas use the fixed 1/60 s frame here, while Unity measures the real frame time.
        /// </summary>
        public static float deltaTime
        {
            get { return s_InFixedUpdate ? fixedDeltaTime : FrameLength * s_TimeScale; }
        }

        public static float unscaledDeltaTime
        {
            get { return FrameLength; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float realtimeSinceStartup
        {
            get { return s_RealtimeSinceStartup; }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void Reset()
        {
            s_TimeScale = 1f;
            s_Time = s_UnscaledTime = s_FixedTime = s_RealtimeSinceStartup = 0f;
            s_FrameCount = 0;
            s_InFixedUpdate = false;
        }
    }
}
