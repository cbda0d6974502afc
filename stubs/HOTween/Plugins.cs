// Stand-in for HOTween (tween engine): the plugins that compute tweened values (plain values, euler rotations, Vector3 paths).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween.Plugins.Core
{
    public abstract class ABSTweenPlugin
    {
        // Takes the value the target holds when the tween starts.
        internal abstract void Startup(object startValue);

        // The value at the given progress, 0 = start, 1 = end.
        internal abstract object Evaluate(float progress);
    }

    // Goes straight from the start value to the end value: float, Vector3, Color, Quaternion.
    internal sealed class PlugValue : ABSTweenPlugin
    {
        readonly object endValue;
        object startValue;

        internal PlugValue(object endValue)
        {
            this.endValue = endValue;
        }

        internal override void Startup(object startValue)
        {
            this.startValue = startValue;
        }

        internal override object Evaluate(float k)
        {
            if (k >= 1f || startValue == null)
                return endValue;
            object a = startValue, b = endValue;
            if (a is float fa && b is float fb)
                return fa + (fb - fa) * k;
            if (a is Vector3 va && b is Vector3 vb)
                return va + (vb - va) * k;
            if (a is Color ca && b is Color cb)
                return new Color(ca.r + (cb.r - ca.r) * k, ca.g + (cb.g - ca.g) * k, ca.b + (cb.b - ca.b) * k, ca.a + (cb.a - ca.a) * k);
            if (a is Quaternion qa && b is Quaternion qb)
                return Slerp(qa, qb, k);
            return k <= 0f ? a : b;
        }

        static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            double dot = (double)a.x * b.x + (double)a.y * b.y + (double)a.z * b.z + (double)a.w * b.w;
            if (dot < 0.0)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                dot = -dot;
            }
            double wa, wb;
            if (dot > 0.9995)
            {
                wa = 1.0 - t;
                wb = t;
            }
            else
            {
                double angle = Math.Acos(dot);
                double sin = Math.Sin(angle);
                wa = Math.Sin((1.0 - t) * angle) / sin;
                wb = Math.Sin(t * angle) / sin;
            }
            Quaternion q = new Quaternion((float)(wa * a.x + wb * b.x), (float)(wa * a.y + wb * b.y), (float)(wa * a.z + wb * b.z), (float)(wa * a.w + wb * b.w));
            float len = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return len > 0f ? new Quaternion(q.x / len, q.y / len, q.z / len, q.w / len) : b;
        }
    }
}

namespace Holoville.HOTween.Plugins
{
    using Holoville.HOTween.Plugins.Core;

    // Tweens a Quaternion through euler angles, so turns of 360 degrees and more are kept when Beyond360 is set.
    public class PlugQuaternion : ABSTweenPlugin
    {
        readonly Vector3 endEuler;
        readonly bool isRelative;
        bool beyond360;
        Vector3 from;
        Vector3 to;

        /// <summary>
        /// p_easeType is ignored here, where HOTween uses a plugin's ease in place of the tween's.
        /// </summary>
        public PlugQuaternion(Vector3 p_endVal, EaseType p_easeType, bool p_isRelative)
        {
            endEuler = p_endVal;
            isRelative = p_isRelative;
        }

        public PlugQuaternion Beyond360()
        {
            beyond360 = true;
            return this;
        }

        internal override void Startup(object startValue)
        {
            from = startValue is Quaternion q ? q.eulerAngles : Vector3.zero;
            to = isRelative ? from + endEuler : endEuler;
            if (!beyond360)
                to = from + new Vector3(Shortest(to.x - from.x), Shortest(to.y - from.y), Shortest(to.z - from.z));
        }

        static float Shortest(float degrees)
        {
            degrees %= 360f;
            if (degrees > 180f)
                degrees -= 360f;
            else if (degrees < -180f)
                degrees += 360f;
            return degrees;
        }

        internal override object Evaluate(float k)
        {
            Vector3 e = from + (to - from) * k;
            return Quaternion.Euler(e.x, e.y, e.z);
        }
    }

    // Moves a Vector3 along the given points: straight lines for PathType.Linear, a Catmull-Rom curve otherwise,
    // at an even speed over the path's length.
    public class PlugVector3Path : ABSTweenPlugin
    {
        readonly Vector3[] points;
        readonly PathType pathType;
        readonly List<Vector3> samples = new List<Vector3>();
        readonly List<float> lengths = new List<float>();

        public PlugVector3Path(Vector3[] p_path, PathType p_type)
        {
            points = (Vector3[])p_path.Clone();
            pathType = p_type;
        }

        internal override void Startup(object startValue)
        {
            samples.Clear();
            lengths.Clear();
            int steps = pathType == PathType.Linear ? 1 : 16;
            samples.Add(points[0]);
            for (int i = 0; i < points.Length - 1; i++)
                for (int s = 1; s <= steps; s++)
                    samples.Add(pathType == PathType.Linear ? points[i + 1] : CatmullRom(i, s / (float)steps));
            float total = 0f;
            lengths.Add(0f);
            for (int i = 1; i < samples.Count; i++)
            {
                total += Vector3.Distance(samples[i - 1], samples[i]);
                lengths.Add(total);
            }
        }

        Vector3 CatmullRom(int segment, float t)
        {
            Vector3 p0 = points[Math.Max(segment - 1, 0)];
            Vector3 p1 = points[segment];
            Vector3 p2 = points[segment + 1];
            Vector3 p3 = points[Math.Min(segment + 2, points.Length - 1)];
            float t2 = t * t, t3 = t2 * t;
            return 0.5f * ((2f * p1) + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }

        internal override object Evaluate(float k)
        {
            if (samples.Count == 0)
                Startup(null);
            float total = lengths[lengths.Count - 1];
            if (k >= 1f || samples.Count == 1)
                return samples[samples.Count - 1];
            if (total <= 0f || k <= 0f)
                return samples[0];
            float d = total * k;
            int i = 1;
            while (i < lengths.Count - 1 && lengths[i] < d)
                i++;
            float span = lengths[i] - lengths[i - 1];
            float f = span > 0f ? (d - lengths[i - 1]) / span : 1f;
            return samples[i - 1] + (samples[i] - samples[i - 1]) * f;
        }
    }
}
