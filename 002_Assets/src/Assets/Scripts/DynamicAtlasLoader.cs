/*
 * Hands a shared UIAtlas to groups of UISprite objects, and loads or unloads the atlas's asset
 * bundle by reference count. GameObjectWithDynamicSprites passes its object's visibility and
 * destruction on to its DynamicAtlasLoader, which registers users in a dictionary keyed by
 * GameObject. The first user starts a load through ArtResManager. Users that arrive before the
 * atlas exists wait in a list; when the bundle arrives they are given the atlas and their
 * callbacks run. When the last user leaves, the bundle is unloaded after a two-frame delay, unless
 * dynamic loading is turned off.
 */
using GOLib.Tool;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// 自动为GameObject上的UISprite提供图集
/// 原理：装载有UISprite的物体通过调用ProvideAtlas函数通知图集管理器为其提供图集，
/// 当离开场景时，它必须调用CancelProvideAtlas通知图集管理器移除引用
///       Loader包含各个图集，需要加载时Loader负责给场景所需要的图集装载，
/// 并自动为场景提供图集；不需要是Loader自动卸载图集
/// </summary>
public class GameObjectWithDynamicSprites
{
    public UnityEngine.GameObject gameObject;
    public UISprite[] sprites;
    public DynamicAtlasLoader Loader;
	public Action OnAtlasLoadFinish;

    /// <summary>
    /// Showing the object registers it with its loader and hiding it releases its reference, so
    /// visibility drives the atlas's reference count.
    /// </summary>
    public void OnGameObjectActiveChanged(bool visible)
    {
        if (visible)
        {
			Loader.ProvideAtlas(this);
        }
        else
        {
            Loader.CancelProvideAtlas(this);
        }
    }
	
	public void OnGameObjectDestroyed()
	{
		// An inactive object was already released when it was hidden, so only an active one
		// releases here. The entry is then dropped from the provider's shared dictionary.
		if (gameObject.activeInHierarchy)
        {
            Loader.CancelProvideAtlas(this);
        }
		
		DynamicAtlasProvider.prefabObjectDict.Remove(gameObject);
	}
}

public class DynamicAtlasLoader
{
	/// <summary>
	/// Holds whether scene and game state allow loading; while it is false, requests queue but no
	/// load starts.
	/// </summary>
	private bool							mCanLoad			= false;
	private bool							mEnableDynamicLoad	= true;
	
	private DynamicAtlasEnum				mAtlasEnum;
	
	private UIAtlas							mAtlas;
	private UnityEngine.AssetBundle			mAssetBundle;
	private string							mResPath;
	private string							mResName;
	
    /// <summary>
    /// isLoading blocks a second request while one is in flight; needLoad records whether the atlas
    /// is still wanted when the result comes back.
    /// </summary>
    private bool							isLoading;
    private bool							needLoad;
    private List<GameObjectWithDynamicSprites>			mObjectWaitForAtlasList		= new List<GameObjectWithDynamicSprites>();
    private Dictionary<UnityEngine.GameObject, GameObjectWithDynamicSprites>	mObjectsUseingAtlasDict		= new Dictionary<UnityEngine.GameObject, GameObjectWithDynamicSprites>();
	
	public DynamicAtlasLoader(DynamicAtlasEnum whichAtlas, bool enableLoadWhenPageNotReady = false)
	{
		mAtlasEnum		= whichAtlas;
		
		if(!DynamicAtlasProvider.atlasToResPathDict.TryGetValue(mAtlasEnum, out mResPath))
		{
			UnityEngine.Debug.LogWarning(">>>>>DynamicAtlasLoader : Can not find Res Path : " + mAtlasEnum);
		}
		
		if(!DynamicAtlasProvider.atlasToResNameDict.TryGetValue(mAtlasEnum, out mResName))
		{
			UnityEngine.Debug.LogWarning(">>>>>DynamicAtlasLoader : Can not find Res Name : " + mAtlasEnum);
		}
		
		// When loading must wait for the page, the two events recompute only the flag; a queued
		// object is loaded by the next call to LoadAtlas.
		if(enableLoadWhenPageNotReady)
		{
			mCanLoad	= true;
		}
		else
		{
			mCanLoad = CheckIfCanLoad();
			
			if(!mCanLoad)
			{
				SceneManager.Instance.Event_ScenesMergeFinish += delegate() {
					mCanLoad = CheckIfCanLoad();
				};
				
				GameManager.Instance.Event_StateChanged += delegate(GameManager.State state) {
					mCanLoad = CheckIfCanLoad();
				};
			}
		}
	}
	
	public bool EnableDynamicLoad
	{
		get
		{
			return mEnableDynamicLoad;
		}
		// Turning dynamic loading off loads the atlas and keeps it resident, since
		// CancelProvideAtlas then skips unloading. Turning it back on unloads at once if nobody
		// uses the atlas.
		set
		{
			bool prevValue	= mEnableDynamicLoad;
			mEnableDynamicLoad = value;
			
			if(prevValue != mEnableDynamicLoad)
			{
				if(!mEnableDynamicLoad)
				{
					if(mCanLoad)
					{
						LoadAtlas();
					}
				}
				else if(mObjectsUseingAtlasDict.Count <= 0)
				{
					UnloadAtlas();
				}
			}
		}
	}
	
	public UIAtlas Atlas
	{
		get
		{
			return mAtlas;
		}
	}
	
	private bool CheckIfCanLoad()
	{
		return SceneManager.SceneMerged && GameManager.GameState == GameManager.State.EnterGame;
	}
	
    public void ProvideAtlas(GameObjectWithDynamicSprites whichObject)
    {		
		// A GameObject that is already registered only gets its callback again; it is neither
		// refreshed nor queued twice.
		if(!mObjectsUseingAtlasDict.ContainsKey(whichObject.gameObject))
		{
			mObjectsUseingAtlasDict.Add(whichObject.gameObject, whichObject);
		}
		else
		{
			if(whichObject.OnAtlasLoadFinish != null)
			{
				whichObject.OnAtlasLoadFinish();
			}
			
			return;
		}
		
        if (mAtlas != null)
        {
            RefreshSprites(whichObject);
			
			if(whichObject.OnAtlasLoadFinish != null)
			{
				whichObject.OnAtlasLoadFinish();
			}
        }
        else
        {
            // Waiting objects are served by RefreshSpritesAfterAtlsLoaded once the bundle arrives.
            mObjectWaitForAtlasList.Add(whichObject);
			
			if(mCanLoad)
			{
				LoadAtlas();
			}
        }
    }
	
	public void CancelProvideAtlas(GameObjectWithDynamicSprites whichObject)
	{		
		mObjectsUseingAtlasDict.Remove(whichObject.gameObject);
		mObjectWaitForAtlasList.Remove(whichObject);
		
		if(mObjectsUseingAtlasDict.Count <= 0 && mEnableDynamicLoad)
		{			
			// Once the coroutine host is gone no coroutine can run, so the atlas is unloaded right
			// away.
			if(!GOLib.Tool.CoroutineTool.HasDestroyed)
			{
				CoroutineTool.DoCoroutine(StartUnloadAtlas());
			}
			else
			{
				UnloadAtlas();
			}
		}
	}

	public void ForceLoadAtlasAndRefreshSprites(bool async = false, Action asyncFinishCallback = null)
	{
		LoadAtlas(async, asyncFinishCallback);
	}
	
	private IEnumerator StartUnloadAtlas()
	{
		// Two frames pass before the count is checked again, so an object hidden and shown again
		// within that window keeps the atlas loaded instead of reloading it.
		yield return 0;
		yield return 0;
		
		if(mObjectsUseingAtlasDict.Count <= 0)
		{
			UnloadAtlas();
		}
	}

    private void RefreshSprites(GameObjectWithDynamicSprites whichObject)
    {
        if (whichObject == null 
		|| whichObject.sprites == null 
		|| whichObject.sprites.Length <= 0
		|| whichObject.sprites[0].atlas == mAtlas)
		{
            return;
        }

        for (int index = 0; index < whichObject.sprites.Length; index++)
        {
            if (whichObject.sprites[index] != null)
            {
                whichObject.sprites[index].atlas = mAtlas;
            }
        }
    }
	
    private void LoadAtlas(bool async = false, Action asyncFinishCallback = null)
    {
        // Set before the isLoading check so that a request made during a load still counts as
        // wanted.
        needLoad = true;

        if (isLoading)
        {
            return;
        }
		
		if(mAssetBundle == null)
		{
			isLoading = true;
			
			if(!async)
			{
				ArtResManager.LoadAtlasRes(mResPath, (err, text, srcObj) => {
		 			BundleRequestFinished(err, text, srcObj);
		 		});
			}
			else
			{
				ArtResManager.LoadAtlasResAsync(mResPath, (err, text, srcObj) => {
					BundleRequestFinished(err, text, srcObj);
					
					if(asyncFinishCallback != null)
					{
						asyncFinishCallback();
					}
				});
			}
		}
		else if(asyncFinishCallback != null)
		{
			asyncFinishCallback();
		}
    }

    private void BundleRequestFinished(string error, string text, UnityEngine.AssetBundle recieveBundle)
    {
        isLoading = false;

        // UnloadAtlas clears needLoad; if it ran while the request was in flight, the received
        // bundle is not kept.
        if (!needLoad)
        {
            return;
        }
		
		mAssetBundle = recieveBundle;
		
		if(mAssetBundle == null)
		{
			UnityEngine.Debug.LogWarning("BundleRequestFinished : Error : " + error + "  " + mAtlasEnum.ToString());
			return;
		}
		
        // Loads the prefab named by mResName from the bundle, takes its UIAtlas component, then
        // serves every queued object.
        mAtlas = (mAssetBundle.Load(mResName, typeof(UnityEngine.GameObject)) as UnityEngine.GameObject).GetComponent<UIAtlas>();
        RefreshSpritesAfterAtlsLoaded();
    }
	
	private void RefreshSpritesAfterAtlsLoaded()
	{
		// Refresh each object
        for (int index = 0; index < mObjectWaitForAtlasList.Count; index++)
        {
            RefreshSprites(mObjectWaitForAtlasList[index]);
			
			if(mObjectWaitForAtlasList[index].OnAtlasLoadFinish != null)
			{
				mObjectWaitForAtlasList[index].OnAtlasLoadFinish();
			}
        }

        // Cleared after the loop so each waiting object is served once per load.
        mObjectWaitForAtlasList.Clear();
	}

    private void UnloadAtlas()
    {
        // Marks the atlas as unwanted so that a load still in flight discards its result.
        needLoad = false;

		if(mAssetBundle != null)
		{
			ArtResManager.UnloadAtlasRes(mResPath, mAssetBundle, true);
			
			mAssetBundle = null;
		}
		
        mAtlas = null;
    }
}
