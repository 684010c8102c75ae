/*
 * A UISprite that stores a serialized top colour and bottom colour. Setting either colour calls
 * MarkAsChanged so the widget is redrawn.
 */
using UnityEngine;

/// <summary>
/// 上下渐变色的精灵：顶部颜色 TopColor 过渡到底部颜色 BottomColor
/// </summary>
public class UIGradientSprite : UISprite
{
    [SerializeField]
    private Color mTopColor = Color.white;
    [SerializeField]
    private Color mBottomColor = Color.white;

    public Color TopColor
    {
        get
        {
            return mTopColor;
        }
        set
        {
            mTopColor = value;
            MarkAsChanged();
        }
    }

    public Color BottomColor
    {
        get
        {
            return mBottomColor;
        }
        set
        {
            mBottomColor = value;
            MarkAsChanged();
        }
    }
}
