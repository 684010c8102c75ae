// Stand-in for HOTween's Tweener: one HOTween.To; sets the target's members each frame and calls the callbacks.
using System;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    /// <summary>
    /// Drives one tween through Advance: it waits out parms.delay, then on the first running frame
    /// finds each name in parms.propNames as a public instance property or field of the target and
    /// starts the matching plugin with its current value; each later frame it computes the looped,
    /// eased fraction, lets every plugin write and orient, and fires the callbacks.
    /// </summary>
    public class Tweener : ABSTweenComponent
    {
        private readonly object target;
        private readonly TweenParms parms;
        private MemberInfo[] members;
        private float delayElapsed;
        private float fullElapsed;
        private bool started;

        internal Tweener(object target, float duration, TweenParms parms)
        {
            this.target = target;
            this.duration = duration;
            this.parms = parms;
        }

        internal void Advance(float deltaTime)
        {
            if (isPaused || destroyed)
            {
                return;
            }
            if (target == null || target is UnityEngine.Object && (UnityEngine.Object)target == null)
            {
                Kill();
                return;
            }
            if (!started)
            {
                delayElapsed += deltaTime;
                if (delayElapsed < parms.delay)
                {
                    return;
                }
                deltaTime = delayElapsed - parms.delay;
                Startup();
                Call(parms.onStart, parms.onStartWParms);
            }
            fullElapsed += deltaTime;
            int loops = parms.loops == 0 ? 1 : parms.loops;
            bool done = duration <= 0f || loops > 0 && fullElapsed >= duration * loops;
            int loop = done ? Math.Max(loops, 1) - 1 : (int)(fullElapsed / duration);
            elapsed = done ? duration : fullElapsed - loop * duration;
            float t = duration <= 0f ? 1f : elapsed / duration;
            if (parms.loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                t = 1f - t;
            }
            Apply(EaseCurve.Evaluate(parms.easeType, t));
            Call(parms.onUpdate, parms.onUpdateWParms);
            if (done)
            {
                isComplete = true;
                Kill();
                Call(parms.onComplete, parms.onCompleteWParms);
            }
        }

        private void Startup()
        {
            started = true;
            members = new MemberInfo[parms.propNames.Count];
            for (int i = 0; i < members.Length; i++)
            {
                Type type = target.GetType();
                MemberInfo member = (MemberInfo)type.GetProperty(parms.propNames[i], BindingFlags.Public | BindingFlags.Instance) ?? type.GetField(parms.propNames[i], BindingFlags.Public | BindingFlags.Instance);
                if (member == null)
                {
                    throw new MissingMemberException(type.Name, parms.propNames[i]);
                }
                members[i] = member;
                PropertyInfo property = member as PropertyInfo;
                object start = property != null ? property.GetValue(target, null) : ((FieldInfo)member).GetValue(target);
                parms.plugins[i].Startup(property != null ? property.PropertyType : ((FieldInfo)member).FieldType, start);
            }
        }

        private void Apply(float t)
        {
            for (int i = 0; i < members.Length; i++)
            {
                object value = parms.plugins[i].Evaluate(t);
                PropertyInfo property = members[i] as PropertyInfo;
                if (property != null)
                {
                    property.SetValue(target, value, null);
                }
                else
                {
                    ((FieldInfo)members[i]).SetValue(target, value);
                }
                parms.plugins[i].Orient(target, t);
            }
        }

        private void Call(Action callback, Action<TweenEvent> callbackWParms)
        {
            if (callback != null)
            {
                callback();
            }
            if (callbackWParms != null)
            {
                callbackWParms(new TweenEvent(this));
            }
        }
    }
}
