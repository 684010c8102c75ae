/*
 * Runs coroutines on one shared object that survives scene loads. The first DoCoroutine call
 * creates that object with a CoroutineRunner, and every routine then runs inside Run. Run steps
 * the routine, passes each yielded value on to Unity, and calls done once the routine ends.
 */
namespace GOLib.Tool
{
    using System;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// 在一个常驻场景对象上跑协程（不依赖调用者的生命周期）
    /// </summary>
    public static class CoroutineTool
    {
        private static CoroutineRunner runner;

        /// <summary>
        /// 常驻对象已被销毁（退出游戏时），不能再开协程
        /// </summary>
        public static bool HasDestroyed { get; internal set; }

        /// <summary>
        /// 运行协程，结束后调用 done
        /// </summary>
        public static void DoCoroutine(IEnumerator routine, Action done = null)
        {
            // Once the runner is gone, calls are logged and dropped, and their done callbacks
            // never run.
            if (HasDestroyed)
            {
                Debug.LogWarning("CoroutineTool : runner has been destroyed");
                return;
            }
            if (runner == null)
            {
                GameObject go = new GameObject("GOLib.CoroutineTool");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<CoroutineRunner>();
            }
            runner.StartCoroutine(Run(routine, done));
        }

        private static IEnumerator Run(IEnumerator routine, Action done)
        {
            while (routine.MoveNext())
            {
                yield return routine.Current;
            }
            // done runs only after the routine finishes normally; if MoveNext throws, the
            // coroutine stops and done is skipped.
            if (done != null)
            {
                done();
            }
        }
    }
}
