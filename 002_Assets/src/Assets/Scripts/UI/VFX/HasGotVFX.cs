/*
 * Plays a stamp effect on a sprite: over duration seconds the sprite shrinks from startScale times
 * its resting scale down to that scale, and fades in from transparent to opaque. The resting scale
 * is captured on the first play and reused, so replays do not compound the scale.
 */
using UnityEngine;

/// <summary>
/// "已获得"盖章效果：图片从大缩到原大小并淡入
/// </summary>
public class HasGotVFX : MonoBehaviour
{
    public UISprite targetSprite;
    public float duration = 0.3f;
    public float startScale = 3f;

    private bool mPlaying = false;
    private float mTimer = 0f;
    private Vector3 mOriginScale = Vector3.one;
    private bool mOriginSaved = false;

    public void SetUISprite(UISprite sprite)
    {
        // The previous sprite is restored before the switch, and the saved scale is cleared so the
        // new sprite's own scale is captured on the next play.
        Reset();
        targetSprite = sprite;
        mOriginSaved = false;
    }

    public void PlayAnimation()
    {
        if (targetSprite == null)
        {
            return;
        }
        if (!mOriginSaved)
        {
            // Captured only once, because a replay started mid-animation would otherwise save an
            // enlarged scale.
            mOriginScale = targetSprite.transform.localScale;
            mOriginSaved = true;
        }
        targetSprite.gameObject.SetActive(true);
        mTimer = 0f;
        mPlaying = true;
        // The first frame is applied right away, so the sprite never shows at full size before the
        // animation begins.
        Sample(0f);
    }

    public void Reset()
    {
        mPlaying = false;
        if (targetSprite != null)
        {
            if (mOriginSaved)
            {
                targetSprite.transform.localScale = mOriginScale;
            }
            // The sprite is left invisible at alpha 0, not deactivated.
            targetSprite.alpha = 0f;
        }
    }

    void Update()
    {
        if (!mPlaying)
        {
            return;
        }
        mTimer += Time.deltaTime;
        float factor = Mathf.Clamp01(mTimer / duration);
        Sample(factor);
        if (factor >= 1f)
        {
            mPlaying = false;
        }
    }

    private void Sample(float factor)
    {
        targetSprite.alpha = factor;
        // Halfway through, with startScale 3, the sprite is at 2 times its resting scale and alpha
        // 0.5.
        targetSprite.transform.localScale = mOriginScale * Mathf.Lerp(startScale, 1f, factor);
    }
}
