/*
 * Works out a render queue number that puts a non-NGUI renderer just above or below an NGUI panel.
 * OnEnable and RefreshRenderQueue recompute it and store it, and CurrentRenderQueue exposes it to
 * readers. The result is either the fixed renderQueue value or the panel's base queue plus or
 * minus Offset.
 */
using UnityEngine;

/// <summary>
/// 让粒子等非 NGUI 渲染物体排在某个 UIPanel 的上面或下面：
/// 渲染队列 = 面板的起始队列 ± Offset（AutoSet），或直接用 renderQueue（Manual）。
/// </summary>
public class NGUISetRenderQueue : MonoBehaviour
{
    public enum TypeEnum
    {
        Manual,
        AutoSet,
    }

    public enum DirectionEnum
    {
        Up,
        Down,
    }

    /// <summary>
    /// NGUI 面板的起始渲染队列（UIPanel.startingRenderQueue 的默认值），每层面板深度占 10 个队列
    /// </summary>
    private const int PANEL_START_RENDER_QUEUE = 3000;
    private const int QUEUES_PER_PANEL_DEPTH = 10;

    public TypeEnum Type = TypeEnum.AutoSet;
    public DirectionEnum Direction = DirectionEnum.Up;
    /// <summary>
    /// 是否连子物体上的渲染器一起设置
    /// </summary>
    public bool IncludeChildren = false;
    /// <summary>
    /// Each panel depth owns a block of 10 queues, so an Offset of 10 or more reaches a
    /// neighbouring depth's base queue.
    /// </summary>
    public int Offset = 1;
    public UIPanel RelativePanel;
    public bool UsedSharedMaterial = true;
    public int renderQueue = PANEL_START_RENDER_QUEUE;

    private int mCurrentRenderQueue = PANEL_START_RENDER_QUEUE;

    /// <summary>
    /// 最近一次计算出的渲染队列
    /// </summary>
    public int CurrentRenderQueue
    {
        get { return mCurrentRenderQueue; }
    }

    void OnEnable()
    {
        RefreshRenderQueue();
    }

    public void RefreshRenderQueue()
    {
        // With Manual mode, or with no panel assigned, the fixed renderQueue field is used as it
        // is.
        if (Type == TypeEnum.Manual || RelativePanel == null)
        {
            mCurrentRenderQueue = renderQueue;
        }
        else
        {
            // Example: panel depth 2 gives 3000 + 2 * 10 = 3020, so Offset 1 yields 3021 when Up
            // and 3019 when Down.
            int panelQueue = PANEL_START_RENDER_QUEUE + RelativePanel.depth * QUEUES_PER_PANEL_DEPTH;
            mCurrentRenderQueue = Direction == DirectionEnum.Up ? panelQueue + Offset : panelQueue - Offset;
        }
    }
}
