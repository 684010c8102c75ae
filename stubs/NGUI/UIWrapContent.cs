// Stand-in for NGUI's UIWrapContent: a few children stand for a long list; as the scroll view moves, the
// children that leave one end go to the other and onInitializeItem fills them for their new index.
using System.Collections.Generic;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    public int itemSize = 100;
    /// <summary>
    /// This stub never reads cullContent, so every child stays active wherever it lies, unlike
    /// NGUI, where it turns off the children that fall outside the panel's clipped area each time
    /// the content wraps.
    /// </summary>
    public bool cullContent = true;

    /// <summary>
    /// Range of real indices (equal: no limit). Vertical lists count down from 0.
    /// </summary>
    public int minIndex = 0;
    public int maxIndex = 0;

    public OnInitializeItem onInitializeItem;

    UIPanel mPanel;
    UIScrollView mScroll;
    bool mHorizontal = false;
    List<Transform> mChildren = new List<Transform>();

    protected virtual void Start()
    {
        SortBasedOnScrollMovement();
        WrapContent();
        if (mPanel != null) mPanel.onClipMove += OnMove;
    }

    void OnMove(UIPanel panel)
    {
        WrapContent();
    }

    bool CacheScrollView()
    {
        mScroll = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (mScroll == null) return false;
        mPanel = mScroll.panel;
        if (mScroll.movement == UIScrollView.Movement.Horizontal) mHorizontal = true;
        else if (mScroll.movement == UIScrollView.Movement.Vertical) mHorizontal = false;
        else return false;
        return mPanel != null;
    }

    List<Transform> ActiveChildren()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (t.gameObject.activeInHierarchy) list.Add(t);
        }
        return list;
    }

    /// <summary>
    /// Order the children by their position along the scroll direction and lay them out again.
    /// </summary>
    public void SortBasedOnScrollMovement()
    {
        if (!CacheScrollView()) return;
        mChildren = ActiveChildren();
        if (mHorizontal) mChildren.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else mChildren.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        ResetChildPositions();
    }

    public void SortAlphabetically()
    {
        if (!CacheScrollView()) return;
        mChildren = ActiveChildren();
        mChildren.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        ResetChildPositions();
    }

    void ResetChildPositions()
    {
        for (int i = 0; i < mChildren.Count; ++i)
        {
            Transform t = mChildren[i];
            t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
            UpdateItem(t, i);
        }
    }

    /// <summary>
    /// Move the children that left the visible area to the other end.
    /// </summary>
    public void WrapContent()
    {
        if (mPanel == null || mChildren.Count == 0) return;
        float extents = itemSize * mChildren.Count * 0.5f;
        Vector3[] corners = mPanel.worldCorners;
        for (int i = 0; i < 4; ++i) corners[i] = transform.InverseTransformPoint(corners[i]);
        Vector3 center = (corners[0] + corners[2]) * 0.5f;
        float ext2 = extents * 2f;
        bool allWithinRange = true;
        for (int i = 0; i < mChildren.Count; ++i)
        {
            Transform t = mChildren[i];
            Vector3 pos = t.localPosition;
            float distance = mHorizontal ? pos.x - center.x : pos.y - center.y;
            float shift = distance < -extents ? ext2 : distance > extents ? -ext2 : 0f;
            if (shift == 0f) continue;
            if (mHorizontal) pos.x += shift;
            else pos.y += shift;
            int realIndex = Mathf.RoundToInt((mHorizontal ? pos.x : pos.y) / itemSize);
            if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
            {
                t.localPosition = pos;
                UpdateItem(t, i);
            }
            else
            {
                allWithinRange = false;
            }
        }
        mScroll.restrictWithinPanel = !allWithinRange;
    }

    protected virtual void UpdateItem(Transform item, int index)
    {
        if (onInitializeItem == null) return;
        int realIndex = mScroll.movement == UIScrollView.Movement.Vertical
            ? Mathf.RoundToInt(item.localPosition.y / itemSize)
            : Mathf.RoundToInt(item.localPosition.x / itemSize);
        onInitializeItem(item.gameObject, index, realIndex);
    }
}
