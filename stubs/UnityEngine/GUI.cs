// Stand-in for UnityEngine (Unity engine API): the immediate-mode GUI (nothing is drawn).
namespace UnityEngine
{
    public class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static int depth { get; set; }

        public static void Label(Rect position, Texture image, GUIStyle style) { }
    }

    public sealed class GUIStyle
    {
        public GUIStyleState normal { get; } = new GUIStyleState();
    }

    public sealed class GUIStyleState
    {
        public Texture2D background { get; set; }
    }
}
