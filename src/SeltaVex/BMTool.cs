namespace SeltaVex
{
    using PriveLio;
    using UnityEngine;

    public static class BMTool
    {
        /// <summary>
        /// The world length that pixels screen pixels span through the orthographic camera.
        /// </summary>
        public static float ConvertPixelToWorldLength(Camera cam, int pixels)
        {
            return cam.orthographicSize * 2f * pixels / Screen.height;
        }

        public static Texture2D CreateDummyTexture(int width, int height, Color color)
        {
            Texture2D texture = new Texture2D(width, height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    texture.SetPixel(x, y, color);
                }
            }
            texture.Apply();
            return texture;
        }

        /// <summary>
        /// An index below count that stays the same for this install: its UUID's hash (FNV-1a, the
        /// same in every run) modulo count.
        /// </summary>
        public static int GetUniqueIndex(int count)
        {
            uint hash = 2166136261;
            foreach (char c in Profile.UUID)
            {
                hash = (hash ^ c) * 16777619;
            }
            return (int)(hash % (uint)count);
        }
    }
}
