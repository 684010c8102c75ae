/*
 * Runs registered initialization steps from a coroutine, one step per frame, sorted by order with
 * ties kept in registration order. All three overloads wrap their step in a progress callback
 * where a negative value means done. RunAll waits on that flag, and Progress combines the finished
 * weight with the current step's fraction. Reset clears the steps, weights and flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 分帧初始化：按 order 顺序（同 order 按注册顺序）一帧执行一步，按 weight 汇报进度
/// 步骤可以是同步的 (Action)、带完成回调的 (Action&lt;Action&gt;) 或带进度回调的 (Action&lt;Action&lt;float&gt;&gt;，进度 0~1，-1 表示完成)
/// </summary>
public static class InitHelper
{
    private class Step
    {
        public int order;
        public int weight;
        public string name;
        public Action<Action<float>> run;
    }

    private static List<Step> steps = new List<Step>();
    private static int finishedWeight;
    private static int totalWeight;
    private static bool isRunning;

    /// <summary>全部步骤已执行完</summary>
    public static bool IsFinish { get; private set; }
    /// <summary>按 weight 计算的进度 0~1</summary>
    public static float Progress { get; private set; }
    /// <summary>正在执行的步骤名</summary>
    public static string CurrentName { get; private set; }

    public static void Reset()
    {
        steps.Clear();
        finishedWeight = 0;
        totalWeight = 0;
        isRunning = false;
        IsFinish = false;
        Progress = 0f;
        CurrentName = string.Empty;
    }

    public static void RegistInitialization(Action action, int order, int weight, string name)
    {
        // A synchronous action counts as done as soon as it returns.
        Add(done => { action(); done(-1f); }, order, weight, name);
    }

    public static void RegistInitialization(Action<Action> action, int order, int weight, string name)
    {
        Add(done => action(() => done(-1f)), order, weight, name);
    }

    public static void RegistInitialization(Action<Action<float>> action, int order, int weight, string name)
    {
        Add(action, order, weight, name);
    }

    private static void Add(Action<Action<float>> run, int order, int weight, string name)
    {
        // Negative weights count as 0.
        Step step = new Step { order = order, weight = Math.Max(0, weight), name = name, run = run };
        // Inserts after the last step whose order is less than or equal to the new one: orders 1,
        // 2, 2, 5 plus a new 2 puts it at index 3. With no smaller order, -1 + 1 puts it first.
        int index = steps.FindLastIndex(s => s.order <= order);
        steps.Insert(index + 1, step);
        totalWeight += step.weight;
        IsFinish = false;
    }

    public static void StartAllInitialization(Action onFinish)
    {
        // A second call while a run is active is refused, and its onFinish is never called.
        if (isRunning)
        {
            Debug.LogWarning("InitHelper : initialization is already running");
            return;
        }
        isRunning = true;
        GOLib.Tool.CoroutineTool.DoCoroutine(RunAll(onFinish));
    }

    private static IEnumerator RunAll(Action onFinish)
    {
        // Copied so steps registered during the run do not change this pass, though their weight
        // still adds to totalWeight.
        List<Step> toRun = new List<Step>(steps);
        foreach (Step step in toRun)
        {
            // Yields before each step, so each step starts on a new frame.
            yield return null;
            bool stepDone = false;
            float stepProgress = 0f;
            CurrentName = step.name;
            step.run(p =>
            {
                if (p < 0f)
                {
                    stepDone = true;
                }
                else
                {
                    stepProgress = Mathf.Clamp01(p);
                }
            });
            // A step that reports done synchronously skips this wait entirely.
            while (!stepDone)
            {
                UpdateProgress(step.weight * stepProgress);
                yield return null;
            }
            finishedWeight += step.weight;
            UpdateProgress(0f);
        }
        isRunning = false;
        IsFinish = true;
        Progress = 1f;
        CurrentName = string.Empty;
        if (onFinish != null)
        {
            onFinish();
        }
    }

    private static void UpdateProgress(float partial)
    {
        // Example: total 10, finished 4, current weight 2 at 0.5 gives (4 + 1) / 10 = 0.5; a total
        // of 0 gives 0.
        Progress = totalWeight > 0 ? Mathf.Clamp01((finishedWeight + partial) / totalWeight) : 0f;
    }
}
