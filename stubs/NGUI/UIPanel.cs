// Stand-in for NGUI's UIPanel: the clipped area widgets live in (alpha, depth, clip region and offset).
using UnityEngine;

public class UIPanel : UIRect
{
    public delegate void OnGeometryUpdated();
    public delegate void OnClippingMoved(UIPanel panel);

    /// <summary>
    /// Called at the end of a frame in which a widget of the panel changed.
    /// </summary>
    public OnGeometryUpdated onGeometryUpdated;

    /// <summary>
    /// Called when the clip offset moves (scrolling).
    /// </summary>
    public OnClippingMoved onClipMove;

    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth = 0;
    [SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 0f, 0f);
    [SerializeField] Vector2 mClipOffset = Vector2.zero;
    bool mDirty = false;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public UIDrawCall.Clipping clipping
    {
        get { return mClipping; }
        set { mClipping = value; }
    }

    /// <summary>
    /// Clip region: x/y centre, z/w size.
    /// </summary>
    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set
        {
            if (mClipOffset.x == value.x && mClipOffset.y == value.y) return;
            mClipOffset = value;
            if (onClipMove != null) onClipMove(this);
        }
    }

    /// <summary>
    /// Clip region with the offset applied; without clipping, the screen.
    /// </summary>
    public Vector4 finalClipRegion
    {
        get
        {
            if (mClipping == UIDrawCall.Clipping.None) return new Vector4(mClipOffset.x, mClipOffset.y, Screen.width, Screen.height);
            return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
        }
    }

    public float height { get { return finalClipRegion.w; } }

    /// <summary>
    /// Corners of the visible area in world space: bottom-left, top-left, top-right, bottom-right.
    /// </summary>
    public Vector3[] worldCorners
    {
        get
        {
            Vector4 cr = finalClipRegion;
            float x0 = cr.x - cr.z * 0.5f, y0 = cr.y - cr.w * 0.5f;
            float x1 = x0 + cr.z, y1 = y0 + cr.w;
            Transform t = transform;
            return new Vector3[]
            {
                t.TransformPoint(new Vector3(x0, y0, 0f)),
                t.TransformPoint(new Vector3(x0, y1, 0f)),
                t.TransformPoint(new Vector3(x1, y1, 0f)),
                t.TransformPoint(new Vector3(x1, y0, 0f)),
            };
        }
    }

    /// <summary>
    /// The move that brings the rectangle min..max (panel space) inside the clip region.
    /// </summary>
    public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
    {
        Vector4 cr = finalClipRegion;
        float hx = cr.z * 0.5f, hy = cr.w * 0.5f;
        Vector2 minArea = new Vector2(cr.x - hx, cr.y - hy);
        Vector2 maxArea = new Vector2(cr.x + hx, cr.y + hy);
        return new Vector3(ConstrainAxis(min.x, max.x, minArea.x, maxArea.x), ConstrainAxis(min.y, max.y, minArea.y, maxArea.y), 0f);
    }

    static float ConstrainAxis(float min, float max, float areaMin, float areaMax)
    {
        float contentSize = max - min, areaSize = areaMax - areaMin;
        if (contentSize > areaSize)
        {
            float diff = contentSize - areaSize;
            areaMin -= diff;
            areaMax += diff;
        }
        float offset = 0f;
        if (min < areaMin) offset += areaMin - min;
        if (max > areaMax) offset -= max - areaMax;
        return offset;
    }

    /// <summary>
    /// A widget changed: geometry is updated at the end of the frame.
    /// </summary>
    public void SetDirty()
    {
        mDirty = true;
    }

    void LateUpdate()
    {
        if (!mDirty) return;
        mDirty = false;
        if (onGeometryUpdated != null) onGeometryUpdated();
    }
}
