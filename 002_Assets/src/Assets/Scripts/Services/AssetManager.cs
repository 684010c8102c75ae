/*
 * Loads table assets from AssetBundles under the persistent data path and tracks the remote
 * data-version check. StartUpdateRemoteAsset asks NetworkManager for the version.
 * DataVersionCallback then stores the version, marks the update done and runs the stored finish
 * callback once.
 */
using System;
using System.IO;
using SimpleJson;
using UnityEngine;

/// <summary>
/// 数据资源：从 persistentDataPath 下的 AssetBundle 读表；远程资源更新（这里没有资源服务器，只核对数据版本）
/// </summary>
public static class AssetManager
{
    private static Action onRemoteAssetUpdated;

    /// <summary>远程资源更新已完成</summary>
    public static bool IsRemoteAssetUpdated { get; private set; }
    /// <summary>服务器返回的数据版本</summary>
    public static string DataVersion { get; private set; }

    /// <summary>
    /// 读取 bundlePath (相对 persistentDataPath) 中名为 assetName 的资源，读完即卸载 bundle（缓存由 DataManager 负责）
    /// </summary>
    public static UnityEngine.Object LoadData(string bundlePath, string assetName)
    {
        string fullPath = Path.Combine(Application.persistentDataPath, bundlePath);
        AssetBundle bundle = AssetBundle.CreateFromFile(fullPath);
        if (bundle == null)
        {
            Debug.LogError("AssetManager.LoadData : no bundle " + fullPath);
            return null;
        }
        UnityEngine.Object asset = bundle.Load(assetName);
        // Unload(false) frees the bundle but keeps the loaded asset usable, so each LoadData call
        // opens the bundle again.
        bundle.Unload(false);
        if (asset == null)
        {
            Debug.LogError(string.Format("AssetManager.LoadData : no asset {0} in {1}", assetName, bundlePath));
        }
        return asset;
    }

    /// <summary>
    /// 开始远程资源更新：向账号服务器查询数据版本，回复后即完成（失败时由 NetworkManager 重试）
    /// </summary>
    public static void StartUpdateRemoteAsset(Action onFinish = null)
    {
        // A null onFinish keeps the earlier callback, so a repeat call without one still ends in
        // the first caller's callback.
        if (onFinish != null)
        {
            onRemoteAssetUpdated = onFinish;
        }
        IsRemoteAssetUpdated = false;
        NetworkManager.Instance.GetDataVersion(DataVersionCallback);
    }

    private static void DataVersionCallback(JsonObject result)
    {
        // Once the update has finished, further replies are ignored, so a duplicate reply cannot
        // run the callback twice.
        if (IsRemoteAssetUpdated || result == null || !result.ContainsKey("code")
            || Convert.ToInt32(result["code"]) != NetworkManager.CODE_OK)
        {
            // 失败：NetworkManager 已经重试（再次调用 StartUpdateRemoteAsset）或提示了网络错误
            return;
        }
        object version;
        DataVersion = result.TryGetValue("version", out version) && version != null ? version.ToString() : string.Empty;
        IsRemoteAssetUpdated = true;
        // Cleared before invoking, so the callback runs only once and can start a new update that
        // registers its own callback.
        Action callback = onRemoteAssetUpdated;
        onRemoteAssetUpdated = null;
        if (callback != null)
        {
            callback();
        }
    }
}
