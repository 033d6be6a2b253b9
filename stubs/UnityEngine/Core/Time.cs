// Stands in for UnityEngine.Time: each Engine.Frame() is 1/60 s of unscaled time, scaled by timeScale; fixed steps
// of fixedDeltaTime run while fixed time is behind game time. Real time is the unscaled frame time.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameSeconds = 1f / 60f;

        internal static double timeExact;
        internal static double fixedTimeExact;
        internal static double realtimeExact;
        internal static int frameCount;

        public static float timeScale { get; set; } = 1f;

        public static float deltaTime { get; private set; }

        public static float fixedDeltaTime { get; set; } = 1f / 60f;

        public static float time => (float)timeExact;

        public static float fixedTime => (float)fixedTimeExact;

        public static float realtimeSinceStartup => (float)realtimeExact;

        internal static void BeginFrame()
        {
            frameCount++;
            deltaTime = FrameSeconds * timeScale;
            timeExact += deltaTime;
            realtimeExact += FrameSeconds;
        }

        internal static bool NextFixedStep()
        {
            // A small tolerance keeps float steps from drifting a whole step behind.
            if (fixedTimeExact + fixedDeltaTime > timeExact + 1e-6)
            {
                return false;
            }
            fixedTimeExact += fixedDeltaTime;
            return true;
        }

        internal static void Reset()
        {
            frameCount = 0;
            timeExact = 0;
            fixedTimeExact = 0;
            realtimeExact = 0;
            deltaTime = 0;
            timeScale = 1f;
            fixedDeltaTime = 1f / 60f;
        }
    }
}
