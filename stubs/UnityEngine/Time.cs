// Stand-in for UnityEngine (Unity engine API): Time, driven by EngineHost's fixed step.
namespace UnityEngine
{
    public class Time
    {
        internal static double timeD;
        internal static int frameCount;
        static float delta;

        public static float time { get { return (float)timeD; } }

        public static float deltaTime { get { return delta; } }

        public static float unscaledDeltaTime { get { return delta; } }

        /// <summary>
        /// Game time here, unlike Unity, where this is real time since startup.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)timeD; } }

        internal static void Advance()
        {
            frameCount++;
            delta = EngineHost.FixedStep;
            timeD += delta;
        }

        internal static void Reset()
        {
            timeD = 0;
            frameCount = 0;
            delta = 0f;
        }
    }
}
