// Stand-in for HOTween's easing equations (Holoville.HOTween.Core.Easing): Robert Penner's curves the game uses.
using System;

namespace Holoville.HOTween.Core.Easing
{
    public static class EaseCurve
    {
        /// <summary>Eased progress for linear progress t in [0, 1] (EaseInBack goes below 0).</summary>
        public static float Evaluate(EaseType ease, float t)
        {
            switch (ease)
            {
                case EaseType.EaseOutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case EaseType.EaseInOutSine:
                    return (float)(-0.5 * (Math.Cos(Math.PI * t) - 1));
                case EaseType.EaseOutCirc:
                    return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case EaseType.EaseInBack:
                    const float s = 1.70158f;
                    return t * t * ((s + 1) * t - s);
                case EaseType.EaseOutExpo:
                    return t >= 1f ? 1f : (float)(1 - Math.Pow(2, -10 * t));
                default:
                    return t;
            }
        }
    }
}
