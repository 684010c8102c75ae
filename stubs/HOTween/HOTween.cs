// Stand-in for HOTween (Holoville.HOTween): tweens of fields and properties over the engine stand-in's frames.
// As in HOTween, the HOTween component itself is the driver: a hidden "HOTween" GameObject made on first use whose
// Update advances every running tween by Time.deltaTime.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    public class HOTween : MonoBehaviour
    {
        private static HOTween instance;
        private static readonly List<Tweener> tweens = new List<Tweener>();

        /// <summary>Tweens the target's public fields/properties named in parms to their values over duration seconds.</summary>
        public static Tweener To(object target, float duration, TweenParms parms)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("HOTween");
                UnityEngine.Object.DontDestroyOnLoad(go);
                instance = go.AddComponent<HOTween>();
            }
            Tweener tweener = new Tweener(target, duration, parms);
            tweens.Add(tweener);
            return tweener;
        }

        internal static void Remove(ABSTweenComponent tweener)
        {
            tweens.Remove(tweener as Tweener);
        }

        private void Update()
        {
            float deltaTime = Time.deltaTime;
            foreach (Tweener tweener in tweens.ToArray())
            {
                try
                {
                    tweener.Advance(deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogError("HOTween : tween failed, killed: " + e);
                    tweener.Kill();
                }
            }
        }
    }
}
