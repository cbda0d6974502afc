// Stand-in for UnityEngine (Unity engine API): Time, driven by EngineHost's fixed step.
namespace UnityEngine
{
    public class Time
    {
        internal static double timeD, realD;
        internal static int frameCount;
        static float scale = 1f;
        static float delta;

        public static float time { get { return (float)timeD; } }

        public static float deltaTime { get { return delta; } }

        public static float unscaledDeltaTime { get { return frameCount == 0 ? 0f : EngineHost.FixedStep; } }

        public static float realtimeSinceStartup { get { return (float)realD; } }

        public static float timeScale { get { return scale; } set { scale = value; } }

        internal static void Advance()
        {
            frameCount++;
            delta = EngineHost.FixedStep * scale;
            timeD += delta;
            realD += EngineHost.FixedStep;
        }

        internal static void Reset()
        {
            timeD = realD = 0;
            frameCount = 0;
            scale = 1f;
            delta = 0f;
        }
    }
}
