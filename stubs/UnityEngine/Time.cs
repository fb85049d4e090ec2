// Stand-in for the Unity engine's Time: the clock that StandInPlayerLoop.Step advances, one frame
// at a time (the step times timeScale).
namespace UnityEngine
{
    public class Time
    {
        private static float s_TimeScale = 1f;

        internal static float s_Time;
        internal static float s_DeltaTime;
        internal static float s_UnscaledTime;
        internal static float s_UnscaledDeltaTime;
        internal static int s_FrameCount;

        public static float time { get { return s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        /// <summary>
        /// Unlike Unity, where this is real elapsed time, this stub returns only the summed steps
        /// passed to Advance, so it stands still between frames.
        /// </summary>
        public static float realtimeSinceStartup { get { return s_UnscaledTime; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float seconds)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = seconds;
            s_UnscaledTime += seconds;
            s_DeltaTime = seconds * s_TimeScale;
            s_Time += s_DeltaTime;
        }

        internal static void Reset()
        {
            s_TimeScale = 1f;
            s_Time = 0f;
            s_DeltaTime = 0f;
            s_UnscaledTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_FrameCount = 0;
        }
    }
}
