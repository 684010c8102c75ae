// Stand-in for HOTween's ABSTweenPlugin: computes a tweened member's value from the eased progress.
using System;

namespace Holoville.HOTween.Plugins.Core
{
    public abstract class ABSTweenPlugin
    {
        internal bool isRelative;

        /// <summary>Called when the tween starts, with the member's type and current value.</summary>
        internal abstract void Startup(Type valueType, object startValue);

        /// <summary>The member's value at eased progress t (0 = start, 1 = end).</summary>
        internal abstract object Evaluate(float t);

        internal virtual void Orient(object target, float t)
        {
        }
    }
}
