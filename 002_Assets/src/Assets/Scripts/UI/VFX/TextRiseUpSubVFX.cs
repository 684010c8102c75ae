/*
 * Animates one floating text label. PlayAnimation activates the object, resets the timer and
 * samples the start pose, and Update advances the timer by frame time scaled by SpeedFactor.
 * Sample places the label above the saved origin and sets its alpha. When the timer reaches
 * duration, the object snaps back to the origin and deactivates, ready to play again.
 */
using UnityEngine;

/// <summary>
/// 一行上升飘字：从原位置上升 riseHeight，最后一段淡出，播完隐藏
/// </summary>
public class TextRiseUpSubVFX : MonoBehaviour
{
    public UILabel textLabel;
    public float duration = 1.5f;
    public float riseHeight = 120f;

    /// <summary>
    /// 播放速度倍数
    /// </summary>
    public float SpeedFactor = 1f;

    private Vector3 mOriginPosition;
    private bool mInited = false;
    private bool mPlaying = false;
    private float mTimer = 0f;

    public bool IsPlaying
    {
        get { return mPlaying; }
    }

    public void Init()
    {
        // The origin is whatever local position the object has at its first Init, so every later
        // play starts from that same spot rather than from where the last rise ended.
        mOriginPosition = transform.localPosition;
        mInited = true;
    }

    public void SetText(string text)
    {
        textLabel.text = text;
    }

    public void SetTextColor(Color color)
    {
        textLabel.color = color;
    }

    public void PlayAnimation()
    {
        if (!mInited)
        {
            Init();
        }
        gameObject.SetActive(true);
        mTimer = 0f;
        mPlaying = true;
        // Sampling at 0 straight away makes the first visible frame sit at the origin with full
        // alpha, not in the pose left over from the last play.
        Sample(0f);
    }

    void Update()
    {
        if (!mPlaying)
        {
            return;
        }
        mTimer += Time.deltaTime * SpeedFactor;
        // For example, with duration 1.5 and SpeedFactor 2, factor reaches 1 after 0.75 seconds.
        float factor = Mathf.Clamp01(mTimer / duration);
        Sample(factor);
        if (factor >= 1f)
        {
            mPlaying = false;
            transform.localPosition = mOriginPosition;
            gameObject.SetActive(false);
        }
    }

    private void Sample(float factor)
    {
        // The label climbs linearly: with riseHeight 120, it is 60 units up at factor 0.5.
        transform.localPosition = mOriginPosition + new Vector3(0f, riseHeight * factor, 0f);
        // 后 1/3 时间淡出
        textLabel.alpha = factor < 2f / 3f ? 1f : (1f - factor) * 3f;
    }
}
