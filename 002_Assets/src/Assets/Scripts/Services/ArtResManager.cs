/*
 * Loads art asset bundles from Application.persistentDataPath and caches them in static
 * dictionaries. Atlas and font bundles are cached by relative path, either loaded at once with
 * AssetBundle.CreateFromFile or read through WWW coroutines. Coroutines that ask for the same URL
 * at the same time share one WWW through firstLoadingWWWDict, counting how many still wait, and
 * the last one to finish disposes it. Hero portraits queue the UITextures that want a sprite and
 * fill them once the bundle is found, falling back to the default hero bundle. Only one city-level
 * bundle is kept loaded at a time.
 */
using System;
using System.IO;
using GOLib.Tool;
using UnityEngine;
using GOLib.DynamicResource;
using System.Collections;
using System.Collections.Generic;
using PelteLix.Common.Config;

public class ArtResManager : MonoBehaviour
{

    /// <summary>
    /// Used as both the bundle file name and the texture name inside it when a hero's own portrait
    /// cannot be loaded.
    /// </summary>
    public static string default_hero_sprite_name = "hero_1000";

    private static ArtResManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ArtResManager();
            }
            return instance;
        }
    }
    private static ArtResManager instance;

    /// <summary>
    /// The entry stored under the default name is shared by every hero whose own bundle is missing.
    /// </summary>
    private static Dictionary<string, AssetBundle> heroAssetBundleDict = new Dictionary<string, AssetBundle>(100);
    private static Dictionary<string, Texture> heroTextureDict = new Dictionary<string, Texture>(100);
    /// <summary>
    /// Maps a sprite name to the UITextures waiting for it. HeroBundleLoaded fills them and then
    /// removes the entry.
    /// </summary>
    private static Dictionary<string, List<TextureParam>> heroTexturePool = new Dictionary<string, List<TextureParam>>(100);

    //资源打包到包内的路径
    public static string Login_Res_Path = "ArtRes/Atlas/Login.unity3d";
    public static string City_Res_Path = "ArtRes/Atlas/City.unity3d";
    public static string World_Map_Res_Path = "ArtRes/Atlas/WorldMap.unity3d";
    public static string Activity_Res_Path = "ArtRes/Atlas/Activity.unity3d";
    public static string Building_Res_Path = "ArtRes/Atlas/Building.unity3d";
    public static string LessUsed_Res_Path = "ArtRes/Atlas/LessUsed.unity3d";
    public static string Family_Res_Path = "ArtRes/Atlas/Family.unity3d";
    public static string AttackCity_Res_Path = "ArtRes/Atlas/AttackCity.unity3d";
    public static string Faction_Res_Path = "ArtRes/Atlas/Faction.unity3d";
    public static string Battle_Res_Path = "ArtRes/Atlas/Battle.unity3d";
    public static string Main_Res_Path = "ArtRes/Atlas/Main.unity3d";
    public static string MainGray_Res_Path = "ArtRes/Atlas/Main.unity3d";
    public static string Person_Res_Path = "ArtRes/Atlas/Person.unity3d";

    public static string PersonAnimation_Res_Path = "ArtRes/Atlas/PersonAnimation.unity3d";

    public static string Resource_Res_Path = "ArtRes/Atlas/Resource.unity3d";
    public static string StableUse_Res_Path = "ArtRes/Atlas/StableUse.unity3d";
    public static string Task_Res_Path = "ArtRes/Atlas/Task.unity3d";
    public static string VIP_Res_Path = "ArtRes/Atlas/VIP.unity3d";
    public static string FZL2JW_Res_Path = "Font/FZL2JW.unity3d";
    public static string LTHJ_Res_Path = "Font/FZY3JW.unity3d";
    public static string loginMain_Res_Path = "ArtRes/Login.unity3d";
    //assetbundle等引用
    private static Dictionary<string, AssetBundle> assetBundleDict = new Dictionary<string, AssetBundle>(100);
    private static AssetBundle loginAssetBundle = null;
    //城池等级图片
    private static Dictionary<string, UITexture> cityLevelTexturePool = new Dictionary<string, UITexture>();
    private static AssetBundle cityLevelAssetBundle = null;
    private static AssetBundle familyAssetBundle = null;
    /// <summary>
    /// Starts at -1, so the first call with any other level loads a bundle.
    /// </summary>
    private static int loadedCityLevel = -1;

    //开始协程下载的东西
    private static Dictionary<string, WWWRef> firstLoadingWWWDict = new Dictionary<string, WWWRef>();

    private static Texture loadedCityLevelTexture;

    public static bool InGameResourceLoaded()
    {
        return cityLevelAssetBundle != null;
    }

    public static AssetBundle LoginAssetBundle
    {
        get
        {
            return loginAssetBundle;
        }
        set
        {
            loginAssetBundle = value;
        }
    }

    public static void UnLoadRes(AssetBundle assetBundleToUnload, bool unloadAll = true)
    {
        if (assetBundleToUnload != null)
        {
            // With true, Unity also destroys the objects already loaded from the bundle; with
            // false they stay usable.
            assetBundleToUnload.Unload(unloadAll);
        }
    }

    /// <summary>
    /// 加载图集资源
    /// </summary>
    /// <param name="resName">资源名</param>
    public static void LoadAtlasRes(string resName, LoadBandleFinishedHandler callback, object userData = null)
    {
        // userData is not used. Loading is synchronous, so the callback runs before this returns.
        LoadAssetBundle(resName, callback);
    }
    public static void LoadAtlasResAsync(string resName, LoadBandleFinishedHandler callback)
    {
        LoadAssetBundleAsync(resName, callback);
    }
    //需要能释放的资源 异步加载atlas
    public static void LoadStaticAtlasResAsync(Dictionary<StaticAtlasEnum, string> staticAtlasToPathDict, Action<float> finishCallback)
    {
        CoroutineTool.DoCoroutine(DownloadAtlasRes(staticAtlasToPathDict, finishCallback));
    }
    static IEnumerator DownloadAtlasRes(Dictionary<StaticAtlasEnum, string> staticAtlasToPathDict, Action<float> finishCallback)
    {
        Dictionary<string, WWW> urlDict = new Dictionary<string, WWW>();

        int i = 0;
        foreach (KeyValuePair<StaticAtlasEnum, string> kvp in staticAtlasToPathDict)
        {

            var url = "file:///" + Application.persistentDataPath + "/" + kvp.Value;
            WWW www = null;
            // Two entries that point at the same file reuse one WWW, so the file is read once.
            if (urlDict.ContainsKey(url))
            {
                www = urlDict[url];
            }
            else
            {
                www = new WWW(url);
                urlDict.Add(url, www);
            }
            yield return www;
            if (finishCallback != null)
            {
                // Each entry counts as two steps, and progress is reported with the index of the
                // step just finished. With 3 entries the values are 0, 1/6, 2/6 up to 5/6, then -1
                // at the end.
                finishCallback(System.Convert.ToSingle(i * 2) / (staticAtlasToPathDict.Count * 2));
            }
            //静态图集先加载到内存中
            AssetBundleRequest bundleAtlasLoad = www.assetBundle.LoadAsync(UISystem.staticAtlasDict[kvp.Key].name,typeof(GameObject));
            yield return bundleAtlasLoad;
            if (finishCallback != null)
            {
                finishCallback(System.Convert.ToSingle(i * 2+1) / (staticAtlasToPathDict.Count * 2));
            }
            UIAtlas tmpAtlas = (bundleAtlasLoad.asset as GameObject).GetComponent<UIAtlas>();
            //MainGray特殊 置灰用
            if (tmpAtlas.name == "MainGray")
            {
                Shader tmpShader = Resources.Load<Shader>("Shader/Unlit - Transparent Colored Gray");
                tmpAtlas.spriteMaterial.shader = tmpShader;
                AssetBundleRequest bundleTextureLoad = www.assetBundle.LoadAsync("Main",typeof(Texture));
                yield return bundleTextureLoad;
                Texture tx = bundleTextureLoad.asset as Texture;
                tmpAtlas.spriteMaterial.mainTexture = tx;
            }
            // The reference atlas in UISystem now points at the loaded atlas, so widgets that use
            // the reference draw from it.
            UISystem.staticAtlasDict[kvp.Key].replacement = tmpAtlas;
            
            i++;
        }
        yield return 0;
        if (finishCallback != null)
        {
            // -1 tells the caller that every atlas is done. It is sent one frame after the last
            // entry.
            finishCallback(-1);
        }
        yield return 0;
        // Only the WWW objects are disposed here. The bundles stay loaded, since the atlases came
        // from them.
        foreach (KeyValuePair<string, WWW> kvp in urlDict)
        {
            kvp.Value.Dispose();
        }

    }

    /// <summary>
    /// 释放图集资源
    /// </summary>
    /// <param name="resPath">资源路径</param>
    public static void UnloadAtlasRes(string resPath, AssetBundle assetBundleToUnload, bool unloadAll = true)
    {
        // The bundle and the path are separate arguments, so the caller must pass the bundle that
        // was cached under resPath.
        UnLoadRes(assetBundleToUnload, unloadAll);
        if (assetBundleDict.ContainsKey(resPath))
        {
            assetBundleDict.Remove(resPath);
        }
    }

    //异步加载第一次请求资源
    public static IEnumerator LoadFirstRequiredData(string assetFilePath, LoadBandleFinishedHandler onFinish)
    {
        string assetPath = assetFilePath;
        string bundlePath = AssetBundleTool.GetAssetBundleFullPath(assetPath).Replace("//", "///");
        string localPath = "" + Application.persistentDataPath + "/" + assetPath;
        string localPathWWW = "file:///" + localPath;

        bool isLoadFromLocal = false;
        WWWRef wwwRef = null;

        string loadPath;
        // A copy already in persistentDataPath is used first. Otherwise the bundle path is read,
        // and the bytes are then written to localPath so the next call finds them locally.
        if (File.Exists(localPath))
        {
            loadPath = localPathWWW;
            isLoadFromLocal = true;
        }
        else
        {
            loadPath = bundlePath;
            isLoadFromLocal = false;
        }

        // Calls that overlap on the same loadPath share one WWW; refCount counts how many are
        // waiting.
        if (firstLoadingWWWDict.ContainsKey(loadPath))
        {
            wwwRef = firstLoadingWWWDict[loadPath];
            //加一个引用计数
            wwwRef.refCount++;
        }
        else
        {
            wwwRef = new WWWRef();
            wwwRef.www = new WWW(loadPath);
            wwwRef.refCount++;
            firstLoadingWWWDict.Add(loadPath, wwwRef);
        }

        yield return wwwRef.www;

        if (!isLoadFromLocal)
        {
            // Creates any missing folders between persistentDataPath and the file, because
            // File.WriteAllBytes does not create them.
            EnsureFolderExist(localPath, Application.persistentDataPath);
            File.WriteAllBytes(localPath, wwwRef.www.bytes);
        }

        if (onFinish != null)
        {
            //减去一个引用计数
            wwwRef.refCount--;
            if (wwwRef.refCount <= 0)
            {
                //清空请求
                firstLoadingWWWDict.Remove(loadPath);
            }

            // Only the last waiter unloads the bundle, and it passes false so that objects already
            // taken from it stay valid.
            if (wwwRef.www.assetBundle != null && wwwRef.refCount <= 0)
            {
                wwwRef.www.assetBundle.Unload(false);
            }
            else
            {
                Debug.Log("LoadFirstRequiredData " + assetFilePath + " get null!");
            }
            onFinish(wwwRef.www.error, wwwRef.www.text, wwwRef.www.assetBundle);
        }

        // The WWW is disposed once no waiter is left.
        if (wwwRef.refCount <= 0)
        {
            //处理请求
            wwwRef.www.Dispose();
        }
    }

    /// <summary>
    /// Both paths are split on '/', and empty segments from leading or doubled slashes are skipped.
    /// The shared prefix is walked first; if the target leaves existedParentPath, nothing is
    /// created. Each remaining folder segment is then created in turn. Example: "/d/app" and
    /// "/d/app/ArtRes/Atlas/City.unity3d" create "/d/app/ArtRes" and then "/d/app/ArtRes/Atlas".
    /// </summary>
    public static void EnsureFolderExist(string targetFilePath, string existedParentPath)
    {

        string[] targetFullPathArray = targetFilePath.Split('/');
        string[] existedPathArray = existedParentPath.Split('/');

        //try to find index to end of existedPath path;
        int targetIndex = 0;
        int existedIndex = 0;
        while (existedIndex < existedPathArray.Length)
        {
            if (string.IsNullOrEmpty(targetFullPathArray[targetIndex]))
            {
                targetIndex++;
                continue;
            }
            if (string.IsNullOrEmpty(existedPathArray[existedIndex]))
            {
                existedIndex++;
                continue;
            }
            if (targetFullPathArray[targetIndex] != existedPathArray[existedIndex])
            {
                //outside of existed path, don't need create
                return;
            }
            targetIndex++;
            existedIndex++;
        }

        //create path
        string filePath = existedParentPath;
        // Length - 1 leaves out the last segment, which is the file name.
        while (targetIndex < targetFullPathArray.Length - 1)
        {
            if (string.IsNullOrEmpty(targetFullPathArray[targetIndex]))
            {
                targetIndex++;
                continue;
            }
            filePath += "/" + targetFullPathArray[targetIndex];
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
            targetIndex++;
        }
    }

    /// <summary>
    /// 加载字体资源
    /// </summary>
    /// <param name="resName">资源名</param>
    public static void LoadFontRes(string resName, LoadBandleFinishedHandler callback)
    {
        // Uses the same cache and the same synchronous load as the atlases.
        LoadAssetBundle(resName, callback);
    }

    /// <summary>
    /// 释放字体资源  
    /// </summary>
    /// <param name="resPath">资源路径</param>
    public static void UnloadFontRes(string resPath, AssetBundle assetBundleToUnload, bool unloadAll = true)
    {
        UnLoadRes(assetBundleToUnload, unloadAll);

        if (assetBundleDict.ContainsKey(resPath))
        {
            assetBundleDict.Remove(resPath);
        }
    }

    /// <summary>
    /// 加载头像
    /// </summary>
    /// <param name="heroSpriteName">头像文件名</param>
    /// <param name="needOriginPixcel">是否需要原始大小，默认为false</param>
    public static void LoadHeroImage(string heroSpriteName, UITexture texture, bool needOriginPixcel = false, float scale = 1f)
    {
        // The request is queued before loading. LoadHeroImageBundle calls back at once, so the
        // queue is normally drained before this returns.
        if (!heroTexturePool.ContainsKey(heroSpriteName))
        {
            heroTexturePool.Add(heroSpriteName, new List<TextureParam>());
        }
        heroTexturePool[heroSpriteName].Add(new TextureParam(texture, needOriginPixcel, scale));
        LoadHeroImageBundle(heroSpriteName, HeroBundleLoaded);
    }
    private static void HeroBundleLoaded(string error, string key, AssetBundle bundle)
    {
        // If the hero's own texture is not in the bundle, which happens when the default bundle
        // was returned, the default texture is used instead.
        object loadedObj = bundle.Load(key, typeof(Texture));
        if (loadedObj == null)
        {
            loadedObj = bundle.Load(default_hero_sprite_name, typeof(Texture));
        }
        Texture texture = loadedObj as Texture;
        if (texture != null)
        {
            //缓存texture
            if (!heroTextureDict.ContainsKey(key))
            {
                heroTextureDict.Add(key, texture);
            }

            //内容填充
            if (heroTexturePool.ContainsKey(key))
            {
                List<TextureParam> listOfTextureParam = heroTexturePool[key];
                foreach (TextureParam param in listOfTextureParam)
                {
                    param.tex.mainTexture = texture;
                    if (param.needOriginSize)
                    {
                        param.tex.MakePixelPerfect();
                    }
                    // Scaling happens after any MakePixelPerfect. Convert.ToInt32 rounds half to
                    // even, so a width of 101 at scale 0.5 becomes 50.
                    param.tex.width = Convert.ToInt32(param.tex.width * param.scale);
                    param.tex.height = Convert.ToInt32(param.tex.height * param.scale);
                }
                // Removing the entry means a later request for the same sprite starts a new queue.
                heroTexturePool.Remove(key);
            }
        }
    }

    public static void LoadCityLevelTexture(int cityLevel, UITexture uiTexture)
    {
        // A change of level unloads the previous bundle completely and loads the new one at once.
        // Levels below 1 load city_level_1, but loadedCityLevel keeps the raw value, so 0 and 1
        // still count as different levels. Asking for the same level again reuses
        // loadedCityLevelTexture.
        if (loadedCityLevel != cityLevel)
        {
            loadedCityLevel = cityLevel;
            string path = string.Format("city_level_{0}", cityLevel >= 1 ? cityLevel : 1);
            // Only the latest UITexture is kept for each texture name.
            cityLevelTexturePool[path] = uiTexture;
            if (cityLevelAssetBundle != null)
            {
                UnLoadRes(cityLevelAssetBundle, true);
            }
            string bundlePath = string.Format("{0}/ArtRes/CityLevelImage/city_level_{1}.unity3d", Application.persistentDataPath, cityLevel >= 1 ? cityLevel : 1);

            cityLevelAssetBundle = AssetBundle.CreateFromFile(bundlePath);
            CityLevelBundleLoaded(string.Empty, path, cityLevelAssetBundle);
        }
        else if (loadedCityLevelTexture != null)
        {
            uiTexture.mainTexture = loadedCityLevelTexture;
        }
    }
    public static void LoadFamilyCityTexture(UITexture pTexture)
    {

        string path = "family_city_background";
        // The family bundle is loaded once and kept. If CreateFromFile fails it stays null, and
        // the next call tries again.
        if (familyAssetBundle == null)
        {
            string bundlePath = string.Format("{0}/ArtRes/PackedTextures/{1}.unity3d", Application.persistentDataPath, path);
            familyAssetBundle = AssetBundle.CreateFromFile(bundlePath);
        }

        if (familyAssetBundle != null)
        {
            pTexture.mainTexture = familyAssetBundle.Load(path, typeof(Texture)) as Texture;
        }
        else
        {
            Debug.LogError("LoadFamilyCityTexture: familyAssetBundle is null");
        }

    }
    private static void CityLevelBundleLoaded(string error, string textureName, AssetBundle bundle)
    {
        Texture texture = bundle.Load(textureName, typeof(Texture)) as Texture;
        if (texture != null)
        {
            // Caching the texture lets later calls with the same level set it without touching the
            // bundle. It is set only when the texture was found.
            loadedCityLevelTexture = cityLevelAssetBundle.Load(textureName, typeof(Texture)) as Texture;
            cityLevelTexturePool[textureName].mainTexture = texture;
        }
    }

    /// <summary>
    /// 下载AssetBundle资源
    /// </summary>
    /// <param name="path">AssetBundle相对于Application.persistentDataPath的路径</param>
    public static void LoadAssetBundle(string path, LoadBandleFinishedHandler callback)
    {
        if (!assetBundleDict.ContainsKey(path))
        {
            string loadPath = string.Format("{0}/{1}", Application.persistentDataPath, path);
            // The result is cached even when it is null, so a missing file keeps giving null until
            // the entry is removed.
            assetBundleDict[path] = AssetBundle.CreateFromFile(loadPath);
            // Synchronous loads pass an empty string for both error and text.
            callback(string.Empty, string.Empty, assetBundleDict[path]);
        }
        else
        {
            callback(string.Empty, string.Empty, assetBundleDict[path]);
        }
    }

    //异步加载资源
    public static void LoadAssetBundleAsync(string path, LoadBandleFinishedHandler callback)
    {
        if (!assetBundleDict.ContainsKey(path))
        {
            var url = "file:///" + Application.persistentDataPath + "/" + path;
            CoroutineTool.DoCoroutine(DoDownloadSingleAssetBundle(path, url, callback));
        }
        else
        {
            callback(string.Empty, string.Empty, assetBundleDict[path]);
        }
    }

    /// <summary>
    /// 下载头像AssetBundle资源
    /// 由于头像比较特殊，需要单独写出来
    /// </summary>
    private static void LoadHeroImageBundle(string heroSpriteName, LoadBandleFinishedHandler callback)
    {
        string key = heroSpriteName;

        string path = string.Format("{0}/ArtRes/HeroImage/{1}.unity3d", Application.persistentDataPath, key);
        // When the hero's own file cannot be loaded, the default bundle is used and cached under
        // the default name only. The hero's name is not cached, so the next request tries its file
        // again.
        if (!heroAssetBundleDict.ContainsKey(key))
        {
            AssetBundle assetBundle = AssetBundle.CreateFromFile(path);
            if (assetBundle == null)
            {

                key = default_hero_sprite_name;
                if (heroAssetBundleDict.ContainsKey(key) && heroAssetBundleDict[key] != null)
                {
                    assetBundle = heroAssetBundleDict[key];
                }
                else
                {
                    string defultLoadPath = string.Format("{0}/ArtRes/HeroImage/{1}.unity3d", Application.persistentDataPath, default_hero_sprite_name);
                    assetBundle = AssetBundle.CreateFromFile(defultLoadPath);
                    heroAssetBundleDict.Add(key, assetBundle);
                }
            }
            else
            {
                heroAssetBundleDict.Add(key, assetBundle);
            }
            // heroSpriteName is passed rather than key, so HeroBundleLoaded finds the queued
            // textures even when the default bundle was used.
            callback(string.Empty, heroSpriteName, assetBundle);
        }
        else if (heroAssetBundleDict[key] != null)
        {
            callback(string.Empty, key, heroAssetBundleDict[key]);
        }
    }

    private static IEnumerator DoDownloadSingleAssetBundle(string key, string url, LoadBandleFinishedHandler onFinish)
    {
        Debug.Log("Attempting to download this file: " + url);

        WWWRef wwwRef = null;
        //记录上次加载还没有完成
        if (firstLoadingWWWDict.ContainsKey(url))
        {
            wwwRef = firstLoadingWWWDict[url];
            wwwRef.refCount++;
        }
        else
        {
            wwwRef = new WWWRef();
            wwwRef.www = new WWW(url);
            wwwRef.refCount = 1;
            firstLoadingWWWDict.Add(url, wwwRef);
        }

        //统一处理dispose
        yield return wwwRef.www;

        // Each waiter drops its count after the download. The one that takes it to zero removes
        // the shared request and disposes it.
        wwwRef.refCount--;
        bool needDispose = false;
        if (wwwRef.refCount <= 0)
        {
            //清空请求
            firstLoadingWWWDict.Remove(url);
            needDispose = true;
        }

        if (wwwRef.www.assetBundle != null)
        {
            // Every waiter writes the same bundle under the same key.
            assetBundleDict[key] = wwwRef.www.assetBundle;
        }

        if (onFinish != null)
        {
            onFinish(wwwRef.www.error, wwwRef.www.text, wwwRef.www.assetBundle);
        }

        // Disposal waits until after the callback, so the callback can still read error, text and
        // assetBundle.
        if (needDispose)
        {
            //处理请求
            wwwRef.www.Dispose();
        }
    }

    /// <summary>
    /// Uses its own WWW, not shared through firstLoadingWWWDict. It caches the bundle under key and
    /// passes key as the text argument.
    /// </summary>
    private static IEnumerator DoDownloadHeroAssetBundle(string key, string url, LoadBandleFinishedHandler onFinish)
    {
        Debug.Log("Attempting to download this file: " + url);
        WWW www = new WWW(url);
        yield return www;

        if (www.assetBundle != null)
        {
            heroAssetBundleDict[key] = www.assetBundle;
        }
        //callback
        if (onFinish != null)
        {
            onFinish(www.error, key, www.assetBundle);
        }
    }

    private static IEnumerator DoDownloadCityAssetBundle(string key, string url, LoadBandleFinishedHandler onFinish)
    {
        Debug.Log("Attempting to download this file: " + url);

        WWW www = new WWW(url);
        yield return www;
        if (www.assetBundle != null)
        {
            // Setting cityLevelAssetBundle makes InGameResourceLoaded return true.
            cityLevelAssetBundle = www.assetBundle;
        }

        //callback
        if (onFinish != null)
        {
            onFinish(www.error, key, www.assetBundle);
        }
    }




    /// <summary>
    /// 表示单个Asset加载完成的回调函数的原型
    /// </summary>
    /// <param name="error">错误信息</param>
    /// <param name="text">Asset被加载入程序时使用的key</param>
    /// <param name="bundle">Asset的AssetBundle</param>
    public delegate void LoadBandleFinishedHandler(string error, string text, AssetBundle bundle);

}
