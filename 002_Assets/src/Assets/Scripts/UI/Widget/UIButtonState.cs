/*
 * Toggle display: setting Press shows onObject when true and offObject when false, and skips
 * either one if it is unassigned.
 */
using UnityEngine;

/// <summary>
/// 开关按钮（如设置里的音乐、音效）：按下状态显示 onObject，否则显示 offObject
/// </summary>
public class UIButtonState : MonoBehaviour
{
    public GameObject onObject;
    public GameObject offObject;

    private bool mPress = false;

    public bool Press
    {
        get
        {
            return mPress;
        }
        set
        {
            // The objects are updated only when Press is set; the stored flag alone changes
            // nothing on screen.
            mPress = value;
            if (onObject != null)
            {
                onObject.SetActive(mPress);
            }
            if (offObject != null)
            {
                offObject.SetActive(!mPress);
            }
        }
    }
}
