// Stand-in for NGUI's UIProgressBar: a 0..1 value shown by its foreground widget and thumb; onChange on change.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
    /// <summary>
    /// The bar whose onChange is running.
    /// </summary>
    public static UIProgressBar current;

    public UIWidget foregroundWidget;
    public UIWidget backgroundWidget;
    public Transform thumb;

    /// <summary>
    /// Number of steps the value snaps to (0 or 1: continuous).
    /// </summary>
    public int numberOfSteps = 0;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected float mValue = 1f;

    public float value
    {
        get
        {
            if (numberOfSteps > 1) return Mathf.RoundToInt(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
            return mValue;
        }
        set
        {
            float val = Mathf.Clamp01(value);
            if (mValue == val) return;
            float before = this.value;
            mValue = val;
            if (before == this.value) return;
            ForceUpdate();
            if (current == null && EventDelegate.IsValid(onChange))
            {
                current = this;
                try
                {
                    EventDelegate.Execute(onChange);
                }
                finally
                {
                    current = null;
                }
            }
        }
    }

    /// <summary>
    /// The bar's parts, as its prefab holds them (new children when none are set).
    /// </summary>
    protected virtual void Awake()
    {
        if (backgroundWidget == null) backgroundWidget = AddPart("Background");
        if (foregroundWidget == null) foregroundWidget = AddPart("Foreground");
        if (thumb == null) thumb = AddPart("Thumb").transform;
    }

    UISprite AddPart(string name)
    {
        UISprite sprite = NGUITools.AddWidget<UISprite>(gameObject);
        sprite.name = name;
        return sprite;
    }

    protected virtual void Start()
    {
        ForceUpdate();
    }

    /// <summary>
    /// Show the value: the foreground covers that part of the bar, the thumb sits at its end.
    /// </summary>
    public void ForceUpdate()
    {
        float val = value;
        if (foregroundWidget != null)
        {
            UIBasicSprite sprite = foregroundWidget as UIBasicSprite;
            if (sprite != null && sprite.type == UIBasicSprite.Type.Filled) sprite.fillAmount = val;
            else foregroundWidget.drawRegion = new Vector4(0f, 0f, val, 1f);
        }
        if (thumb != null)
        {
            UIWidget bar = backgroundWidget != null ? backgroundWidget : foregroundWidget;
            if (bar != null)
            {
                Vector3[] c = bar.worldCorners;
                Vector3 start = (c[0] + c[1]) * 0.5f, end = (c[2] + c[3]) * 0.5f;
                thumb.position = start + (end - start) * val;
            }
        }
    }
}
