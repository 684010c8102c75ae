using UnityEngine;

/// <summary>
/// NGUITools 的补充
/// </summary>
public static class NGUIToolsAddon
{
    /// <summary>把 go 及其子节点上所有 UIWidget 的颜色设为 color</summary>
    public static void SetColorRecursively(GameObject go, Color color)
    {
        if (go == null)
        {
            return;
        }
        foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>(true))
        {
            widget.color = color;
        }
    }
}
