/*
 * Tweens one alpha value across every UIWidget under the object, inactive ones included. OnUpdate
 * lerps from toward to, and the value setter writes the result into each widget it finds at that
 * moment. Begin creates or reuses the tweener and starts from the current alpha of the first child
 * widget.
 */
using UnityEngine;

/// <summary>
/// 透明度渐变，作用于物体及其所有子物体上的控件（TweenAlpha 只作用于单个控件）
/// </summary>
public class TweenAlphaAddon : UITweener
{
    public float from = 1f;
    public float to = 1f;

    private float mValue = 1f;

    public float value
    {
        get
        {
            return mValue;
        }
        set
        {
            mValue = value;
            // The widgets are searched again on every set, so widgets added during the tween are
            // included, at a per-frame search cost.
            foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
            {
                widget.alpha = mValue;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }

    public static TweenAlphaAddon Begin(GameObject go, float duration, float alpha)
    {
        TweenAlphaAddon comp = UITweener.Begin<TweenAlphaAddon>(go, duration);
        UIWidget widget = go.GetComponentInChildren<UIWidget>();
        // If there is no widget, the tween starts from the last value that was set.
        comp.from = widget != null ? widget.alpha : comp.value;
        comp.to = alpha;
        // A zero or negative duration applies the end alpha at once and disables the tweener.
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
