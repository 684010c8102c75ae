/*
 * Switches a button between its normal and pressed look. Setting Press updates up to three
 * optional parts: the background sprite name, the label colour and a highlight object. Any part
 * left unassigned is skipped.
 */
using UnityEngine;

/// <summary>
/// 带按下状态的按钮（页签等）：按下时换背景图片、文字颜色，并显示高亮
/// </summary>
public class UIButtonStateEx : MonoBehaviour
{
    public UISprite background;
    public string normalSpriteName;
    public string pressedSpriteName;
    public UILabel label;
    public Color normalLabelColor = Color.white;
    public Color pressedLabelColor = Color.white;
    public GameObject pressedObject;

    private bool mPress = false;

    public bool Press
    {
        get
        {
            return mPress;
        }
        set
        {
            mPress = value;
            if (background != null)
            {
                string spriteName = mPress ? pressedSpriteName : normalSpriteName;
                // An empty sprite name leaves the current sprite as it is, so a button can change
                // only its label colour and highlight.
                if (!string.IsNullOrEmpty(spriteName))
                {
                    background.spriteName = spriteName;
                }
            }
            if (label != null)
            {
                label.color = mPress ? pressedLabelColor : normalLabelColor;
            }
            if (pressedObject != null)
            {
                pressedObject.SetActive(mPress);
            }
        }
    }
}
