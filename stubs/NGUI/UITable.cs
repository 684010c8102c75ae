// Stand-in for NGUI's UITable: lays its active children out in columns, each cell as big as its widgets.
using System.Collections.Generic;
using UnityEngine;

public class UITable : UIWidgetContainer
{
    public delegate void OnReposition();

    public enum Direction
    {
        Down,
        Up,
    }

    public enum Sorting
    {
        None,
        Alphabetic,
        Horizontal,
        Vertical,
        Custom,
    }

    /// <summary>
    /// Cells a row holds (0: one row).
    /// </summary>
    public int columns = 0;

    public Direction direction = Direction.Down;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public bool hideInactive = true;
    public Vector2 padding = Vector2.zero;
    public OnReposition onReposition;
    public System.Comparison<Transform> onCustomSort;

    protected bool mReposition = false;

    public bool repositionNow
    {
        set
        {
            if (value)
            {
                mReposition = true;
                enabled = true;
            }
        }
    }

    public List<Transform> GetChildList()
    {
        return UIGrid.ChildList(transform, hideInactive, (UIGrid.Sorting)sorting, onCustomSort);
    }

    protected virtual void Start()
    {
        Reposition();
        enabled = false;
    }

    protected virtual void LateUpdate()
    {
        if (mReposition) Reposition();
        enabled = false;
    }

    /// <summary>
    /// Put the children in their cells now: a column is as wide as its widest cell, a row as high as its highest.
    /// </summary>
    public virtual void Reposition()
    {
        mReposition = false;
        List<Transform> children = GetChildList();
        int n = children.Count;
        int perRow = columns > 0 ? columns : Mathf.Max(n, 1);
        int rows = (n + perRow - 1) / perRow;
        Bounds[] cells = new Bounds[n];
        float[] colWidth = new float[perRow];
        float[] rowHeight = new float[Mathf.Max(rows, 1)];
        for (int i = 0; i < n; ++i)
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(children[i], !hideInactive);
            Vector3 scale = children[i].localScale;
            Vector3 bmin = b.min, bmax = b.max;
            bmin = new Vector3(bmin.x * scale.x, bmin.y * scale.y, bmin.z * scale.z);
            bmax = new Vector3(bmax.x * scale.x, bmax.y * scale.y, bmax.z * scale.z);
            b = new Bounds((bmin + bmax) * 0.5f, bmax - bmin);
            cells[i] = b;
            colWidth[i % perRow] = Mathf.Max(colWidth[i % perRow], b.size.x);
            rowHeight[i / perRow] = Mathf.Max(rowHeight[i / perRow], b.size.y);
        }
        float xOffset = 0f, yOffset = 0f;
        for (int i = 0; i < n; ++i)
        {
            int x = i % perRow, y = i / perRow;
            if (x == 0) xOffset = 0f;
            Bounds b = cells[i];
            Vector3 pos = children[i].localPosition;
            pos.x = xOffset + padding.x - b.min.x;
            pos.y = direction == Direction.Down ? -yOffset - padding.y - b.max.y : yOffset + padding.y - b.min.y;
            children[i].localPosition = pos;
            xOffset += colWidth[x] + padding.x * 2f;
            if (x == perRow - 1) yOffset += rowHeight[y] + padding.y * 2f;
        }
        if (pivot != UIWidget.Pivot.TopLeft)
        {
            Vector2 po = NGUIMath.GetPivotOffset(pivot);
            Bounds all = NGUIMath.CalculateRelativeWidgetBounds(transform);
            float fx = Mathf.Lerp(0f, all.size.x, po.x);
            float fy = Mathf.Lerp(-all.size.y, 0f, po.y);
            UIGrid.Shift(children, fx, fy);
        }
        // NGUI's table can also constrain itself within its panel (keepWithinPanel) before this
        // notice; this stub has no such option or step.
        if (onReposition != null) onReposition();
    }
}
