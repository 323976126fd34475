// Stands in for UnityEngine.Time: the clock that the frame loop (Engine.Step) advances.
namespace UnityEngine
{
    /// <summary>
    /// Every value here moves only when Engine.Step runs, so realtimeSinceStartup counts the
    /// stepped seconds, not wall-clock time as in Unity.
    /// </summary>
    public static class Time
    {
        internal static float deltaValue, unscaledDeltaValue;
        internal static double timeValue, unscaledTimeValue, fixedTimeValue, realtime;
        internal static bool inFixed;
        static float scale = 1f;

        public static float time { get { return (float)(inFixed ? fixedTimeValue : timeValue); } }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : deltaValue; } }
        public static float unscaledDeltaTime { get { return unscaledDeltaValue; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup { get { return (float)realtime; } }
        public static int frameCount { get; internal set; }
        public static float timeScale
        {
            get { return scale; }
            set { if (value < 0f) Debug.LogError("Time.timeScale can't be negative"); else scale = value; }
        }

        internal static void Reset()
        {
            timeValue = unscaledTimeValue = fixedTimeValue = realtime = 0;
            deltaValue = unscaledDeltaValue = 0f;
            inFixed = false;
            scale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
