// Stand-in for NGUI's UIRect: the base of widgets and panels (alpha down the hierarchy, anchor setting).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public enum AnchorUpdate
    {
        OnEnable,
        OnUpdate,
        OnStart,
    }

    /// <summary>
    /// When anchors are updated (kept: nothing is anchored without the scenes).
    /// </summary>
    public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

    protected UIRect mParent;
    protected bool mParentFound = false;

    public abstract float alpha { get; set; }

    /// <summary>
    /// The rect's parent rect (a widget or panel above it).
    /// </summary>
    public UIRect parent
    {
        get
        {
            if (!mParentFound)
            {
                mParentFound = true;
                mParent = transform.parent != null ? NGUITools.FindInParents<UIRect>(transform.parent) : null;
            }
            return mParent;
        }
    }

    /// <summary>
    /// Alpha with the parents' alpha applied.
    /// </summary>
    public virtual float finalAlpha
    {
        get
        {
            UIRect p = parent;
            return p != null ? p.finalAlpha * alpha : alpha;
        }
    }

    /// <summary>
    /// The parent may have changed: look it up again.
    /// </summary>
    public virtual void ParentHasChanged()
    {
        mParentFound = false;
        mParent = null;
    }

    protected virtual void OnEnable()
    {
        ParentHasChanged();
    }
}
