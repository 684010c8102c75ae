// Stand-in for NGUI's UIDragScrollView: forwards the presses and drags on its object to its scroll view.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
    [SerializeField] UIScrollView mScroll;

    /// <summary>
    /// The scroll view dragged; the one above this object unless set.
    /// </summary>
    public UIScrollView scrollView
    {
        get
        {
            if (mScroll == null) mScroll = NGUITools.FindInParents<UIScrollView>(gameObject);
            return mScroll;
        }
        set { mScroll = value; }
    }

    void OnPress(bool pressed)
    {
        if (enabled && scrollView != null) scrollView.Press(pressed);
    }

    void OnDrag(Vector2 delta)
    {
        if (enabled && scrollView != null) scrollView.Drag(delta);
    }
}
