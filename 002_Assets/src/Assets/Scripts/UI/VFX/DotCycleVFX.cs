/*
 * Animates a trailing run of dots on the label on the same GameObject, cycling from zero up to
 * maxDotCount and back, one step every interval seconds.
 */
using UnityEngine;

/// <summary>
/// 文字后面循环显示 0~3 个点（"进行中..."）
/// </summary>
public class DotCycleVFX : MonoBehaviour
{
    private UILabel label;   // the label it sits on (Awake)
    public float interval = 0.5f;
    public int maxDotCount = 3;

    private string mOriginalText = string.Empty;
    private int mDotCount = 0;
    private float mTimer = 0f;

    public string OriginalText
    {
        get
        {
            return mOriginalText;
        }
        set
        {
            mOriginalText = value ?? string.Empty;
            // A new text restarts the cycle with no dots and a fresh timer.
            mDotCount = 0;
            mTimer = 0f;
            Refresh();
        }
    }

    void Awake()
    {
        if (label == null)
        {
            label = GetComponent<UILabel>();
        }
    }

    void Update()
    {
        mTimer += Time.deltaTime;
        if (mTimer >= interval)
        {
            // Subtracting the interval keeps the leftover time, so the steps stay evenly spaced
            // even when frames are uneven.
            mTimer -= interval;
            // The count wraps at maxDotCount + 1: with 3 the sequence is 0, 1, 2, 3, 0.
            mDotCount = (mDotCount + 1) % (maxDotCount + 1);
            Refresh();
        }
    }

    private void Refresh()
    {
        if (label != null)
        {
            label.text = mOriginalText + new string('.', mDotCount);
        }
    }
}
