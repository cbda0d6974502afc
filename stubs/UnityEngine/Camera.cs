// Stand-in for UnityEngine (Unity engine API): Camera, an orthographic mapping between screen and world.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        float size = 5f;
        const float near = 0.3f;

        // The first enabled, active camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var go in EngineHost.sceneObjects)
                {
                    if (go.destroyed || !go.activeInHierarchy || !go.CompareTag("MainCamera")) continue;
                    foreach (var c in go.components)
                        if (c is Camera cam && cam.enabled && !cam.destroyed) return cam;
                }
                return null;
            }
        }

        // Half the view's height in world units.
        public float orthographicSize { get { return size; } set { size = value; } }

        public float nearClipPlane { get { return near; } }

        public float aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }

        // Viewport (0..1, 0..1, z = distance in front of the camera) -> world.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var local = new Vector3((position.x * 2f - 1f) * size * aspect, (position.y * 2f - 1f) * size, position.z);
            return transform.position + transform.rotation * local;
        }

        // Screen pixels (z = distance in front of the camera) -> world.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        // From the near plane under the screen point, straight along the camera's view.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, near));
            return new Ray(origin, transform.rotation * Vector3.forward);
        }
    }
}
