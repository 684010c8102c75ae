/*
 * Drives a bare float rather than a scene property. OnUpdate lerps value from from toward to, then
 * runs the onUpdate callbacks with UITweener.current pointing at this tween, so a callback can
 * read its value.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 数值渐变：不改变任何物体，只让 value 从 from 变到 to，每次更新调用 onUpdate（UITweener.current 为本渐变）
/// </summary>
public class TweenValue : UITweener
{
    public float from = 0f;
    public float to = 1f;
    public float value = 0f;

    public List<EventDelegate> onUpdate = new List<EventDelegate>();

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
        if (onUpdate.Count > 0)
        {
            // Saving and restoring the previous current means code that was already reading
            // current still sees its own tween after the callbacks run.
            UITweener before = UITweener.current;
            UITweener.current = this;
            EventDelegate.Execute(onUpdate);
            UITweener.current = before;
        }
    }

    public static TweenValue Begin(GameObject go, float duration, float value)
    {
        TweenValue comp = UITweener.Begin<TweenValue>(go, duration);
        // The tween starts from the last value, so a new Begin carries on from wherever the
        // previous tween stopped.
        comp.from = comp.value;
        comp.to = value;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
