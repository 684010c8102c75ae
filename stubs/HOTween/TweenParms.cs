// Stand-in for HOTween's TweenParms: the chained settings of a tween (properties, ease, delay, loops, callbacks).
using System;
using System.Collections.Generic;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween
{
    public class TweenParms
    {
        internal readonly List<string> propNames = new List<string>();
        internal readonly List<ABSTweenPlugin> plugins = new List<ABSTweenPlugin>();
        internal EaseType easeType = EaseType.EaseOutExpo;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Action onStart, onUpdate, onComplete;
        internal Action<TweenEvent> onStartWParms, onUpdateWParms, onCompleteWParms;

        /// <summary>Tweens the public field/property propName to endValue (a number, Vector2, Vector3, Color or a plug-in such as PlugVector3Path).</summary>
        public TweenParms Prop(string propName, object endValue)
        {
            return Prop(propName, endValue, false);
        }

        /// <summary>isRelative: endValue is added to the start value.</summary>
        public TweenParms Prop(string propName, object endValue, bool isRelative)
        {
            ABSTweenPlugin plugin = endValue as ABSTweenPlugin ?? new PlugValue(endValue);
            plugin.isRelative = isRelative;
            propNames.Add(propName);
            plugins.Add(plugin);
            return this;
        }

        public TweenParms Ease(EaseType easeType)
        {
            this.easeType = easeType;
            return this;
        }

        public TweenParms Delay(float delay)
        {
            this.delay = delay;
            return this;
        }

        /// <summary>loops: -1 for endless.</summary>
        public TweenParms Loops(int loops, LoopType loopType)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        public TweenParms OnStart(Action callback)
        {
            onStart = callback;
            return this;
        }

        /// <summary>
        /// Here a callback taking a TweenEvent gets only its tween. In HOTween, OnStart, OnUpdate
        /// and OnComplete also take extra parameters after the callback and hand them back in
        /// TweenEvent.parms.
        /// </summary>
        public TweenParms OnStart(Action<TweenEvent> callback)
        {
            onStartWParms = callback;
            return this;
        }

        public TweenParms OnUpdate(Action callback)
        {
            onUpdate = callback;
            return this;
        }

        public TweenParms OnUpdate(Action<TweenEvent> callback)
        {
            onUpdateWParms = callback;
            return this;
        }

        public TweenParms OnComplete(Action callback)
        {
            onComplete = callback;
            return this;
        }

        public TweenParms OnComplete(Action<TweenEvent> callback)
        {
            onCompleteWParms = callback;
            return this;
        }
    }
}
