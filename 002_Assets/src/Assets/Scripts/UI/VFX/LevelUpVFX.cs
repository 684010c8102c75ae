/*
 * Plays a level-up burst on its own GameObject: the object is activated, grows from its resting
 * scale to endScale times it and fades out every child widget over duration seconds, then restores
 * the scale and deactivates itself.
 */
using UnityEngine;

/// <summary>
/// 升级特效：显示后放大并淡出，播完自动隐藏
/// </summary>
public class LevelUpVFX : MonoBehaviour
{
    public float duration = 1f;
    public float endScale = 1.5f;

    private bool mIsPlay = false;
    private float mTimer = 0f;
    private Vector3 mOriginScale;
    private bool mOriginSaved = false;

    public bool IsPlay
    {
        get { return mIsPlay; }
    }

    public void PlayAnimation()
    {
        if (!mOriginSaved)
        {
            mOriginScale = transform.localScale;
            mOriginSaved = true;
        }
        mTimer = 0f;
        mIsPlay = true;
        // The object is activated before sampling so the first frame shows at once.
        gameObject.SetActive(true);
        Sample(0f);
    }

    void Update()
    {
        if (!mIsPlay)
        {
            return;
        }
        mTimer += Time.deltaTime;
        float factor = Mathf.Clamp01(mTimer / duration);
        Sample(factor);
        if (factor >= 1f)
        {
            mIsPlay = false;
            // The scale is restored before deactivation, so the next play starts from the resting
            // size.
            transform.localScale = mOriginScale;
            gameObject.SetActive(false);
        }
    }

    private void Sample(float factor)
    {
        // Halfway through, with endScale 1.5, the scale is 1.25 times the resting scale and each
        // widget's alpha is 0.5.
        transform.localScale = mOriginScale * Mathf.Lerp(1f, endScale, factor);
        // Widgets are looked up on every frame, so children added during playback fade as well.
        foreach (UIWidget widget in GetComponentsInChildren<UIWidget>())
        {
            widget.alpha = 1f - factor;
        }
    }
}
