/*
 * Fades every widget under the object while keeping their alphas in proportion to one another. The
 * first update records each widget's own alpha, inactive widgets included. Every update then
 * multiplies each recorded alpha by the lerp of from toward to. For example, a widget at 0.5 with
 * a lerp of 0.4 shows 0.2.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 透明度渐变，子物体上的每个控件按各自原来的透明度等比例变化
/// </summary>
public class TweenAlphaRespective : UITweener
{
    public float from = 1f;
    public float to = 1f;

    private Dictionary<UIWidget, float> mOriginAlphas = null;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // The alphas are recorded only once, so widgets added later are never faded and replays
        // scale the alphas recorded at the first update.
        if (mOriginAlphas == null)
        {
            mOriginAlphas = new Dictionary<UIWidget, float>();
            foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
            {
                mOriginAlphas[widget] = widget.alpha;
            }
        }
        float alpha = Mathf.Lerp(from, to, factor);
        foreach (KeyValuePair<UIWidget, float> pair in mOriginAlphas)
        {
            // Widgets destroyed after the recording compare equal to null under Unity's rules and
            // are skipped.
            if (pair.Key != null)
            {
                pair.Key.alpha = pair.Value * alpha;
            }
        }
    }
}
