// Stand-in for UnityEngine (Unity engine API): Input and Touch, read from the state EngineHost sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        internal Vector2 pos;

        public Vector2 position { get { return pos; } }
    }

    public class Input
    {
        internal static Vector3 mouse;
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();      // as the host set it
        static readonly HashSet<KeyCode> frameHeld = new HashSet<KeyCode>(); // as seen this frame
        static readonly HashSet<KeyCode> lastFrameHeld = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return mouse; } }

        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetKey(KeyCode key) { return frameHeld.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return frameHeld.Contains(key) && !lastFrameHeld.Contains(key); }

        public static bool GetMouseButton(int button) { return frameHeld.Contains(KeyCode.Mouse0 + button); }

        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

        public static bool GetMouseButtonUp(int button)
        {
            KeyCode k = KeyCode.Mouse0 + button;
            return !frameHeld.Contains(k) && lastFrameHeld.Contains(k);
        }

        // No touch screen here: no touch is ever active, so any index is out of range, as in Unity.
        public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }

        internal static void SetHeld(KeyCode key, bool down)
        {
            if (down) held.Add(key); else held.Remove(key);
        }

        internal static void BeginFrame()
        {
            lastFrameHeld.Clear();
            lastFrameHeld.UnionWith(frameHeld);
            frameHeld.Clear();
            frameHeld.UnionWith(held);
        }

        internal static void Reset()
        {
            mouse = Vector3.zero;
            held.Clear();
            frameHeld.Clear();
            lastFrameHeld.Clear();
            multiTouchEnabled = true;
        }
    }
}
