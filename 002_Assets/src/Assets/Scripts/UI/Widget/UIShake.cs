/*
 * Plays a repeating shake on the object's z rotation. StartShake saves the first-seen angles, and
 * Update runs a cycle of shakeTime seconds of damped oscillation followed by interval seconds at
 * rest. StopShake restores the saved angles. Repeated StartShake calls while shaking keep the
 * current position in the cycle.
 */
using UnityEngine;

/// <summary>
/// 提示用的摇晃：摇晃 shakeTime 秒，停 interval 秒，循环，直到 StopShake
/// </summary>
public class UIShake : MonoBehaviour
{
    private const float PI = (float)System.Math.PI;

    public float angle = 12f;
    public float frequency = 4f;
    public float shakeTime = 0.6f;
    public float interval = 1.4f;

    private bool mShaking = false;
    private float mTimer = 0f;
    private Vector3 mOriginAngles;
    private bool mOriginSaved = false;

    /// <summary>
    /// 开始摇晃，randomStart 时从周期中随机一点开始，避免多个一起摇时完全同步
    /// </summary>
    public void StartShake(bool randomStart = false)
    {
        if (!mOriginSaved)
        {
            mOriginAngles = transform.localEulerAngles;
            mOriginSaved = true;
        }
        if (!mShaking)
        {
            // The random start is anywhere within one full cycle, shake time plus rest time.
            mTimer = randomStart ? Random.Range(0f, shakeTime + interval) : 0f;
        }
        mShaking = true;
    }

    public void StopShake()
    {
        mShaking = false;
        if (mOriginSaved)
        {
            transform.localEulerAngles = mOriginAngles;
        }
    }

    void Update()
    {
        if (!mShaking)
        {
            return;
        }
        // With the defaults, one cycle lasts 0.6 + 1.4 = 2 seconds.
        mTimer = (mTimer + Time.deltaTime) % (shakeTime + interval);
        Vector3 angles = mOriginAngles;
        if (mTimer < shakeTime)
        {
            // 摇晃幅度随时间衰减
            float damp = 1f - mTimer / shakeTime;
            // With frequency 4 and angle 12, at t = 0.0625 the sine peaks at 1 and damp is about
            // 0.896, giving about 10.75 degrees.
            angles.z += Mathf.Sin(mTimer * frequency * PI * 2f) * angle * damp;
        }
        // During the rest part the original angles are written every frame.
        transform.localEulerAngles = angles;
    }
}
