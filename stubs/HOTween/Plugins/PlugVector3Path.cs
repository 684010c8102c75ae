// Stand-in for HOTween's PlugVector3Path: moves a Vector3 member along a curved (Catmull-Rom) path at even speed.
using System;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
    public class PlugVector3Path : ABSTweenPlugin
    {
        private readonly Vector3[] path;
        private Vector3[] points;
        private float[] lengths;
        private bool is2D;
        private bool orientToPath;

        /// <summary>
        /// This constructor is internal, so the only way to get a path here is
        /// HOPath.MakeLocalAbsPlugVector3Path. HOTween's PlugVector3Path has public constructors
        /// taking the path's points, and it offers straight-line paths as well as curved ones.
        /// </summary>
        internal PlugVector3Path(Vector3[] path)
        {
            this.path = path;
        }

        /// <summary>2D: orientation turns around the Z axis only.</summary>
        public PlugVector3Path Is2D(bool is2D)
        {
            this.is2D = is2D;
            return this;
        }

        /// <summary>The target (a Transform) turns to face where the path goes.</summary>
        public PlugVector3Path OrientToPath()
        {
            orientToPath = true;
            return this;
        }

        internal override void Startup(Type valueType, object startValue)
        {
            Vector3 start = (Vector3)startValue;
            points = new Vector3[Math.Max(path.Length, 1)];
            for (int i = 0; i < points.Length; i++)
            {
                Vector3 p = path.Length > 0 ? path[i] : new Vector3(0f, 0f, 0f);
                points[i] = isRelative || path.Length == 0 ? new Vector3(p.x + start.x, p.y + start.y, p.z + start.z) : p;
            }
            lengths = new float[points.Length];
            for (int i = 1; i < points.Length; i++)
            {
                lengths[i] = lengths[i - 1] + Distance(points[i - 1], points[i]);
            }
        }

        internal override object Evaluate(float t)
        {
            float total = lengths[lengths.Length - 1];
            if (points.Length == 1 || total <= 0f)
            {
                return points[0];
            }
            float d = Math.Min(Math.Max(t, 0f), 1f) * total;
            int i = 1;
            while (i < lengths.Length - 1 && lengths[i] < d)
            {
                i++;
            }
            float segment = lengths[i] - lengths[i - 1];
            float u = segment <= 0f ? 1f : (d - lengths[i - 1]) / segment;
            Vector3 p0 = points[Math.Max(i - 2, 0)], p1 = points[i - 1], p2 = points[i], p3 = points[Math.Min(i + 1, points.Length - 1)];
            return new Vector3(CatmullRom(p0.x, p1.x, p2.x, p3.x, u), CatmullRom(p0.y, p1.y, p2.y, p3.y, u), CatmullRom(p0.z, p1.z, p2.z, p3.z, u));
        }

        internal override void Orient(object target, float t)
        {
            Transform transform = target as Transform;
            if (!orientToPath || transform == null)
            {
                return;
            }
            Vector3 a = (Vector3)Evaluate(Math.Min(t, 0.999f));
            Vector3 b = (Vector3)Evaluate(Math.Min(t, 0.999f) + 0.001f);
            double dx = b.x - a.x, dy = b.y - a.y, dz = b.z - a.z;
            if (dx == 0 && dy == 0 && dz == 0)
            {
                return;
            }
            const double deg = 180.0 / Math.PI;
            transform.localEulerAngles = is2D
                ? new Vector3(0f, 0f, (float)(Math.Atan2(dy, dx) * deg))
                : new Vector3((float)(-Math.Atan2(dy, Math.Sqrt(dx * dx + dz * dz)) * deg), (float)(Math.Atan2(dx, dz) * deg), 0f);
        }

        private static float Distance(Vector3 a, Vector3 b)
        {
            double dx = b.x - a.x, dy = b.y - a.y, dz = b.z - a.z;
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        private static float CatmullRom(float p0, float p1, float p2, float p3, float u)
        {
            return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u * u + (3f * p1 - p0 - 3f * p2 + p3) * u * u * u);
        }
    }
}
