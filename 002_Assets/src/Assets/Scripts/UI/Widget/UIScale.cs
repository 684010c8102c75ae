/*
 * Pulses the object's scale up and back while active. StartScale saves the first scale it sees,
 * Update multiplies that scale each frame, and StopScale restores it.
 */
using UnityEngine;

/// <summary>
/// 提示用的缩放呼吸：在原大小和 maxScale 倍之间往复，直到 StopScale
/// </summary>
public class UIScale : MonoBehaviour
{
    private const float PI = (float)System.Math.PI;

    public float maxScale = 1.15f;
    public float period = 0.8f;

    private bool mScaling = false;
    private float mTimer = 0f;
    private Vector3 mOriginScale;
    private bool mOriginSaved = false;

    public void StartScale()
    {
        // The origin is saved only once, so calling StartScale again mid-pulse does not take an
        // enlarged size as the base.
        if (!mOriginSaved)
        {
            mOriginScale = transform.localScale;
            mOriginSaved = true;
        }
        // Calling StartScale while already scaling continues the pulse without restarting it.
        if (!mScaling)
        {
            mTimer = 0f;
        }
        mScaling = true;
    }

    public void StopScale()
    {
        mScaling = false;
        if (mOriginSaved)
        {
            transform.localScale = mOriginScale;
        }
    }

    void Update()
    {
        if (!mScaling)
        {
            return;
        }
        mTimer = (mTimer + Time.deltaTime) % period;
        // This is half a sine wave per period: the factor is 1 at the start and end and peaks in
        // the middle. With period 0.8 and maxScale 1.15, it is 1.15 at 0.4 s and about 1.106 at
        // 0.2 s.
        float factor = 1f + (maxScale - 1f) * Mathf.Sin(mTimer / period * PI);
        transform.localScale = mOriginScale * factor;
    }
}
