using System.IO;
using UnityEngine;

/// <summary>
/// 包内 (StreamingAssets) 资源的 WWW 地址
/// </summary>
public static class AssetBundleTool
{
    public static string GetAssetBundleFullPath(string assetPath)
    {
        // "file:/" + "/abs/path" → 调用者把 "//" 换成 "///" 后得到 "file:///abs/path"
        return "file:/" + Path.Combine(Application.streamingAssetsPath, assetPath).Replace('\\', '/');
    }
}
