// Stand-in for UnityEngine (Unity engine API): colliders and the ray and circle queries over them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;

        public Vector3 size { get; set; } = Vector3.one;
    }

    public class Collider2D : Behaviour
    {
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    public class Collision2D
    {
        internal GameObject other;

        public GameObject gameObject { get { return other; } }
    }

    public struct RaycastHit
    {
        internal Collider hitCollider;
        internal float hitDistance;

        public Collider collider { get { return hitCollider; } }
    }

    public class Physics
    {
        // Every box collider on an active object whose box the ray crosses, nearest first.
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            var hits = new List<RaycastHit>();
            foreach (var go in EngineHost.sceneObjects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components)
                {
                    if (!(c is BoxCollider box) || box.destroyed) continue;
                    // In the box's own space the test is against an axis-aligned box; the ray parameter stays the world distance.
                    Transform t = box.transform;
                    Vector3 o = t.InverseTransformPoint(ray.origin);
                    Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
                    Vector3 half = box.size * 0.5f;
                    if (Enter(o, d, box.center - half, box.center + half, out float dist))
                        hits.Add(new RaycastHit { hitCollider = box, hitDistance = dist });
                }
            }
            hits.Sort((a, b) => a.hitDistance.CompareTo(b.hitDistance));
            return hits.ToArray();
        }

        // Slab test: whether the ray o + s*d (s >= 0) meets the box lo..hi, and where it enters (0 when it starts inside).
        static bool Enter(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, out float distance)
        {
            double tMin = double.NegativeInfinity, tMax = double.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, los = { lo.x, lo.y, lo.z }, his = { hi.x, hi.y, hi.z };
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                float a = Math.Min(los[i], his[i]), b = Math.Max(los[i], his[i]);
                if (Math.Abs(ds[i]) < 1E-9f)
                {
                    if (os[i] < a || os[i] > b) return false;
                    continue;
                }
                double t1 = (a - os[i]) / (double)ds[i], t2 = (b - os[i]) / (double)ds[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            if (tMin > tMax || tMax < 0.0) return false;
            distance = (float)Math.Max(tMin, 0.0);
            return true;
        }
    }

    public class Physics2D
    {
        // Every enabled circle collider on an active object that reaches into the circle (x and y only).
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            var found = new List<Collider2D>();
            foreach (var go in EngineHost.sceneObjects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components)
                {
                    if (!(c is CircleCollider2D circle) || circle.destroyed || !circle.enabled) continue;
                    Vector3 scale = circle.transform.lossyScale;
                    float reach = circle.radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y)) + radius;
                    Vector2 center = circle.transform.position;
                    if ((center - point).sqrMagnitude <= reach * reach) found.Add(circle);
                }
            }
            return found.ToArray();
        }
    }
}
