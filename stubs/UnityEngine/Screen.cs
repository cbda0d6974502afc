// Stand-in for UnityEngine (Unity engine API): Screen, sized by EngineHost.SetScreen.
namespace UnityEngine
{
    public sealed class Screen
    {
        internal static int w = 720, h = 1280;

        public static int width { get { return w; } }

        public static int height { get { return h; } }
    }
}
