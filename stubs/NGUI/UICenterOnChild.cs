// Stand-in for NGUI's UICenterOnChild: springs its scroll view so that a child (the nearest, or a given one)
// sits at the panel's centre, and tells onCenter; recentres when enabled again (a page shown), not without children.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public float springStrength = 8f;
    public SpringPanel.OnFinished onFinished;
    public OnCenterCallback onCenter;

    UIScrollView mScrollView;
    GameObject mCenteredObject;

    public GameObject centeredObject { get { return mCenteredObject; } }

    void Start()
    {
        RecenterShown();
    }

    void OnEnable()
    {
        if (mScrollView != null) RecenterShown();
    }

    /// <summary>
    /// The centre a shown list starts with: the child centred while it was hidden (its spring only moves while shown), else
    /// the nearest.
    /// </summary>
    void RecenterShown()
    {
        if (mCenteredObject != null && mCenteredObject.transform.parent == transform) CenterOn(mCenteredObject.transform);
        else Recenter();
    }

    void OnDragFinished()
    {
        if (enabled) Recenter();
    }

    bool FindScrollView()
    {
        if (mScrollView == null)
        {
            mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
            if (mScrollView != null) mScrollView.onDragFinished += OnDragFinished;
        }
        return mScrollView != null && mScrollView.panel != null;
    }

    /// <summary>
    /// Center on the active child nearest to the panel's centre.
    /// </summary>
    public void Recenter()
    {
        if (!FindScrollView() || transform.childCount == 0) return;
        Vector3[] corners = mScrollView.panel.worldCorners;
        Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
        Transform trans = transform, closest = null;
        float min = float.MaxValue;
        for (int i = 0; i < trans.childCount; ++i)
        {
            Transform t = trans.GetChild(i);
            if (!t.gameObject.activeInHierarchy) continue;
            Vector3 d = t.position - panelCenter;
            float sqr = Vector3.Dot(d, d);
            if (sqr < min)
            {
                min = sqr;
                closest = t;
            }
        }
        CenterOn(closest, panelCenter);
    }

    public void CenterOn(Transform target)
    {
        if (!FindScrollView()) return;
        Vector3[] corners = mScrollView.panel.worldCorners;
        CenterOn(target, (corners[2] + corners[0]) * 0.5f);
    }

    void CenterOn(Transform target, Vector3 panelCenter)
    {
        if (target != null)
        {
            Transform panelTrans = mScrollView.panel.transform;
            mCenteredObject = target.gameObject;
            Vector3 localOffset = panelTrans.InverseTransformPoint(target.position) - panelTrans.InverseTransformPoint(panelCenter);
            if (!mScrollView.canMoveHorizontally) localOffset.x = 0f;
            if (!mScrollView.canMoveVertically) localOffset.y = 0f;
            localOffset.z = 0f;
            SpringPanel.Begin(mScrollView.panel.gameObject, panelTrans.localPosition - localOffset, springStrength).onFinished = onFinished;
        }
        else
        {
            mCenteredObject = null;
        }
        if (onCenter != null) onCenter(mCenteredObject);
    }
}
