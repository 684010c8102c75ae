// Stand-in for NGUI's UIButtonColor: tints its target widget by state (normal, hover, pressed, disabled).
using UnityEngine;

/// <summary>
/// Colours are set at once here, while NGUI's UIButtonColor tweens to them with TweenColor over its
/// duration; this stub also never reacts to hover.
/// </summary>
public class UIButtonColor : UIWidgetContainer
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;

    protected State mState = State.Normal;
    protected Color mDefaultColor = Color.white;
    protected UIWidget mWidget;
    protected bool mInitDone = false;
    [SerializeField] GameObject mTweenTarget;

    /// <summary>
    /// The object whose widget is tinted; the button's own object unless set.
    /// </summary>
    public GameObject tweenTarget
    {
        get
        {
            if (!mInitDone) OnInit();
            return mTweenTarget;
        }
        set
        {
            mTweenTarget = value;
            mInitDone = false;
        }
    }

    protected virtual void Awake()
    {
        if (!mInitDone) OnInit();
    }

    protected virtual void OnInit()
    {
        mInitDone = true;
        if (mTweenTarget == null) mTweenTarget = gameObject;
        mWidget = mTweenTarget.GetComponent<UIWidget>();
        if (mWidget != null) mDefaultColor = mWidget.color;
    }

    public virtual void SetState(State state)
    {
        if (!mInitDone) OnInit();
        mState = state;
        if (mWidget == null) return;
        switch (state)
        {
            case State.Hover: mWidget.color = hover; break;
            case State.Pressed: mWidget.color = pressed; break;
            case State.Disabled: mWidget.color = disabledColor; break;
            default: mWidget.color = mDefaultColor; break;
        }
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (enabled && mState != State.Disabled) SetState(isPressed ? State.Pressed : State.Normal);
    }
}
