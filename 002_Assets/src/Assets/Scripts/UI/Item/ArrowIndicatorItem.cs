/*
 * Shows or hides the left and right arrows and swings them horizontally in opposite directions
 * around their first recorded positions.
 */
using UnityEngine;

/// <summary>
/// 列表左右两侧的箭头：还有内容可翻时显示对应箭头，并左右轻轻晃动
/// </summary>
public class ArrowIndicatorItem : MonoBehaviour
{
    private const float PI = (float)System.Math.PI;

    public GameObject leftArrow;
    public GameObject rightArrow;
    public float swingDistance = 8f;
    public float swingPeriod = 0.8f;

    private Vector3 mLeftOrigin;
    private Vector3 mRightOrigin;
    private bool mOriginSaved = false;
    private float mTimer = 0f;

    public void UpdateArrow(bool showLeft, bool showRight)
    {
        SaveOrigin();
        leftArrow.SetActive(showLeft);
        rightArrow.SetActive(showRight);
    }

    private void SaveOrigin()
    {
        // Origins are captured only once, so each swing is measured from the rest position rather
        // than from an already shifted one.
        if (!mOriginSaved)
        {
            mLeftOrigin = leftArrow.transform.localPosition;
            mRightOrigin = rightArrow.transform.localPosition;
            mOriginSaved = true;
        }
    }

    void Update()
    {
        SaveOrigin();
        mTimer = (mTimer + Time.deltaTime) % swingPeriod;
        // With the defaults at mTimer 0.2, sin(0.2/0.8·2π) is 1, so the left arrow sits at -8 and
        // the right arrow at +8. The modulo keeps the timer within one period.
        float offset = Mathf.Sin(mTimer / swingPeriod * PI * 2f) * swingDistance;
        leftArrow.transform.localPosition = mLeftOrigin + new Vector3(-offset, 0f, 0f);
        rightArrow.transform.localPosition = mRightOrigin + new Vector3(offset, 0f, 0f);
    }
}
