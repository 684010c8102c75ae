// Stand-in for HOTween's plain value plug-ins (PlugFloat, PlugInt, PlugVector2, PlugVector3, PlugColor): unclamped lerp.
using System;
using UnityEngine;

namespace Holoville.HOTween.Plugins.Core
{
    internal sealed class PlugValue : ABSTweenPlugin
    {
        private readonly object endValue;
        private Type type;
        private double[] from;
        private double[] to;

        internal PlugValue(object endValue)
        {
            this.endValue = endValue;
        }

        internal override void Startup(Type valueType, object startValue)
        {
            type = valueType;
            from = ToArray(startValue);
            to = ToArray(endValue);
            if (from.Length != to.Length)
            {
                throw new ArgumentException("HOTween: cannot tween a " + valueType.Name + " to " + endValue);
            }
            for (int i = 0; isRelative && i < to.Length; i++)
            {
                to[i] += from[i];
            }
        }

        internal override object Evaluate(float t)
        {
            double[] v = new double[from.Length];
            for (int i = 0; i < v.Length; i++)
            {
                v[i] = from[i] + (to[i] - from[i]) * t;
            }
            if (type == typeof(Vector3))
            {
                return new Vector3((float)v[0], (float)v[1], (float)v[2]);
            }
            if (type == typeof(Vector2))
            {
                return new Vector2((float)v[0], (float)v[1]);
            }
            if (type == typeof(Color))
            {
                return new Color((float)v[0], (float)v[1], (float)v[2], (float)v[3]);
            }
            if (type == typeof(int) || type == typeof(long))
            {
                return Convert.ChangeType(Math.Round(v[0]), type);
            }
            return Convert.ChangeType(v[0], type);
        }

        private static double[] ToArray(object value)
        {
            if (value is Vector3)
            {
                Vector3 v = (Vector3)value;
                return new double[] { v.x, v.y, v.z };
            }
            if (value is Vector2)
            {
                Vector2 v = (Vector2)value;
                return new double[] { v.x, v.y };
            }
            if (value is Color)
            {
                Color c = (Color)value;
                return new double[] { c.r, c.g, c.b, c.a };
            }
            return new double[] { Convert.ToDouble(value) };
        }
    }
}
