// Plain stand-in for the Unity engine: the frame clock (stepped by Engine).
namespace UnityEngine
{
    /// <summary>The frame clock. Engine.Step sets it; timeScale scales deltaTime and time.</summary>
    public static class Time
    {
        internal static double timeAsDouble;
        internal static double unscaledTimeAsDouble;

        /// <summary>Seconds of this frame (scaled); the fixed step's length during FixedUpdate.</summary>
        public static float deltaTime { get; internal set; }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale { get; set; } = 1f;

        /// <summary>Scaled seconds since the start.</summary>
        public static float time { get { return (float)timeAsDouble; } }

        public static float unscaledTime { get { return (float)unscaledTimeAsDouble; } }

        public static int frameCount { get; internal set; }
    }
}
