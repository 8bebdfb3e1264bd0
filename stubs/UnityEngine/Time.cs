// Stand-in for UnityEngine.Time: a fixed step of game time per frame, so runs are repeatable.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_Unscaled;
        static float s_TimeScale = 1f;

        public static float deltaTime => frameCount == 0 ? 0f : Host.PlayerLoop.FrameTime * s_TimeScale;
        public static float unscaledDeltaTime => frameCount == 0 ? 0f : Host.PlayerLoop.FrameTime;
        public static float time => (float)s_Time;
        public static float unscaledTime => (float)s_Unscaled;
        /// <summary>
        /// Here this is the summed fixed frame time, the same value as unscaledTime. In Unity it is
        /// measured real time since startup.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_Unscaled;
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = System.Math.Max(0f, value);
        }

        internal static void Advance()
        {
            frameCount++;
            s_Unscaled += Host.PlayerLoop.FrameTime;
            s_Time += (double)Host.PlayerLoop.FrameTime * s_TimeScale;
        }

        internal static void Reset()
        {
            s_Time = s_Unscaled = 0;
            s_TimeScale = 1f;
            frameCount = 0;
        }
    }
}
