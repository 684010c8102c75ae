/*
 * Exposes a settable AssetBundle alongside LoadAtlas, which can be told to only load, and
 * UnLoadAtlas.
 */
using UnityEngine;

/// <summary>
/// 界面用到的动态资源包（图集）：打开时载入，关闭时卸载
/// </summary>
public interface IDynamicUIRes
{
    AssetBundle AssetBundle { get; set; }

    void LoadAtlas(bool justLoad = false);

    void UnLoadAtlas();
}
