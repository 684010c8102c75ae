/*
 * Shows each text on a rising label taken from a growing pool. The first call registers the
 * scene's subVFX as the first pool entry and records its start position. Each call reuses any
 * label that is not playing, and clones a new one under the same parent only when all labels are
 * busy. Nothing is ever removed, so the pool grows to the largest number of texts shown at once.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 飘字特效：每次 PlayTextAnimation 用一个空闲的 TextRiseUpSubVFX 飘一行字，都在播时复制一个新的
/// </summary>
public class TextRiseUpVFX : MonoBehaviour
{
    /// <summary>
    /// 好消息（成功）用绿色，坏消息（失败）用红色
    /// </summary>
    public static Color PositiveColor = new Color(0.35f, 1f, 0.2f, 1f);
    public static Color NegativeColor = new Color(1f, 0.25f, 0.2f, 1f);

    public TextRiseUpSubVFX subVFX;

    private List<TextRiseUpSubVFX> mSubVFXList = null;
    private Vector3 mStartPosition;

    public void PlayTextAnimation(string text, Color color)
    {
        if (mSubVFXList == null)
        {
            subVFX.Init();
            mStartPosition = subVFX.transform.localPosition;
            mSubVFXList = new List<TextRiseUpSubVFX> { subVFX };
        }
        TextRiseUpSubVFX idle = mSubVFXList.Find(item => !item.IsPlaying);
        if (idle == null)
        {
            // AddChild resets the copy's local position to zero, which is why the next line moves
            // it to the recorded start.
            GameObject copy = NGUITools.AddChild(subVFX.transform.parent.gameObject, subVFX.gameObject);
            copy.transform.localPosition = mStartPosition;
            idle = copy.GetComponent<TextRiseUpSubVFX>();
            idle.Init();
            mSubVFXList.Add(idle);
        }
        idle.SetText(text);
        idle.SetTextColor(color);
        idle.PlayAnimation();
    }
}
