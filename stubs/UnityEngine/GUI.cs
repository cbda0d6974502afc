// Stand-in for UnityEngine (Unity engine API): the immediate-mode GUI (nothing is drawn).
namespace UnityEngine
{
    public class GUI
    {
        static Color tint = Color.white;
        static int guiDepth;

        public static Color color { get { return tint; } set { tint = value; } }

        public static int depth { get { return guiDepth; } set { guiDepth = value; } }

        public static void Label(Rect position, Texture image, GUIStyle style) { }
    }

    public sealed class GUIStyle
    {
        readonly GUIStyleState normalState = new GUIStyleState();

        public GUIStyle() { }

        public GUIStyleState normal { get { return normalState; } }
    }

    public sealed class GUIStyleState
    {
        Texture2D backgroundTexture;

        public Texture2D background { get { return backgroundTexture; } set { backgroundTexture = value; } }
    }
}
