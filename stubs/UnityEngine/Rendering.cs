// Stand-in for UnityEngine (Unity engine API): renderers, materials, textures, sprites and text meshes (nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material ownMaterial;

        // Half the unscaled box the drawn mesh fills, centred on the object: the blank placeholder is a unit quad.
        static readonly Vector3 half = new Vector3(0.5f, 0.5f, 0f);

        // World axis-aligned box around the mesh's corners.
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 h = half;
                var b = new Bounds(t.TransformPoint(-h), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
                return b;
            }
        }

        // This renderer's own material, made on first use.
        public Material material { get { return ownMaterial ?? (ownMaterial = new Material()); } }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class TrailRenderer : Renderer
    {
        // Removes every trail point; nothing is kept, so there is nothing to remove.
        public void Clear() { }
    }

    public sealed class CanvasRenderer : Component
    {
    }

    public class Material : Object
    {
        internal Material() { }

        public Color color { get; set; } = Color.white;
    }

    public class Texture : Object
    {
    }

    public sealed class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public int width { get; }

        public int height { get; }

        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }

        public void Apply() { }
    }

    public sealed class Sprite : Object
    {
        internal Rect rect = new Rect(0f, 0f, 0f, 0f);
        internal float pixelsPerUnit = 100f;

        // The sprite's area in its texture, in pixels.
        public Rect textureRect { get { return rect; } }

        // Its size in world units, centred on its pivot.
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";

        public Color color { get; set; } = Color.white;
    }
}
