/*
 * Maps each DynamicAtlasEnum to its resource path, asset name and a DynamicAtlasLoader, and hooks
 * UI objects up to those loaders. The singleton constructor fills the static lookup tables and
 * creates one loader per atlas. Single sprites and prefab roots get a ParticleActiveListener whose
 * active-state and destroy events drive ProvideAtlas and CancelProvideAtlas automatically. Pages
 * are instead registered and released explicitly through ProvideAtlasForPage and
 * CancelProvideAtlasForPage, with their wrappers cached in pageObjectDict.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 管理场景内图集的加载和卸载
/// </summary>
public class DynamicAtlasProvider
{
    private static DynamicAtlasProvider instance = null; // 实例
	
	public static Dictionary<DynamicAtlasEnum, string>					atlasToResPathDict			= new Dictionary<DynamicAtlasEnum, string>();
	public static Dictionary<DynamicAtlasEnum, string>					atlasToResNameDict			= new Dictionary<DynamicAtlasEnum, string>();
	public static Dictionary<string, DynamicAtlasEnum>					atlasNameToEnumDict			= null; // Lazy initialize
	
	// atlas enum -> loader
	public static Dictionary<DynamicAtlasEnum, DynamicAtlasLoader>		atlasLoaderDict				= new Dictionary<DynamicAtlasEnum, DynamicAtlasLoader>();
	
	// page object -> sprites list by atlas
	public static Dictionary<UnityEngine.GameObject, Dictionary<DynamicAtlasEnum, GameObjectWithDynamicSprites>> pageObjectDict		= new Dictionary<UnityEngine.GameObject, Dictionary<DynamicAtlasEnum, GameObjectWithDynamicSprites>>();
	
	// prefab object -> sprites
	public static Dictionary<UnityEngine.GameObject, GameObjectWithDynamicSprites>		prefabObjectDict			= new Dictionary<UnityEngine.GameObject, GameObjectWithDynamicSprites>();
	
	// sprite object -> sprite
	public static Dictionary<UnityEngine.GameObject, GameObjectWithDynamicSprites>		spriteObjectDict			= new Dictionary<UnityEngine.GameObject, GameObjectWithDynamicSprites>();

	/// <summary>
	/// Creates the provider on first access through Init; everything that reads atlasLoaderDict
	/// depends on that having happened.
	/// </summary>
	public static DynamicAtlasProvider Instance
    {
        get
        {
            if (instance == null)
            {
                Init();
            }

            return instance;
        }
    }
	
	public static void Init()
    {
		if (instance == null)
        {
            instance = new DynamicAtlasProvider();
        }
    }
	
	/// <summary>
	/// Maps an atlas name to its enum, building the table on first use. Unknown names fall back to
	/// Login, so "Faction" yields Faction while "Foo" yields Login.
	/// </summary>
	public static DynamicAtlasEnum GetAtlasEnum(string atlasName)
	{
		if(atlasNameToEnumDict == null)
		{
			atlasNameToEnumDict = new Dictionary<string, DynamicAtlasEnum>();
			atlasNameToEnumDict.Add("Login", DynamicAtlasEnum.Login);
			atlasNameToEnumDict.Add("Activity", DynamicAtlasEnum.Activity);
			atlasNameToEnumDict.Add("Building", DynamicAtlasEnum.Building);
			atlasNameToEnumDict.Add("LessUsed", DynamicAtlasEnum.LessUsed);
			atlasNameToEnumDict.Add("Family", DynamicAtlasEnum.Family);
			atlasNameToEnumDict.Add("WorldMap", DynamicAtlasEnum.WorldMap);
			atlasNameToEnumDict.Add("City", DynamicAtlasEnum.City);
			atlasNameToEnumDict.Add("AttackCity", DynamicAtlasEnum.AttackCity);
			atlasNameToEnumDict.Add("Faction", DynamicAtlasEnum.Faction);
		}
		
		if(atlasNameToEnumDict.ContainsKey(atlasName))
			return atlasNameToEnumDict[atlasName];
		
		return DynamicAtlasEnum.Login;
	}
	
	/// <summary>
	/// Must run only once: the dictionaries are static and Add throws on a repeated key. Init
	/// guards this with its null check.
	/// </summary>
	public DynamicAtlasProvider()
	{
		atlasToResPathDict.Add(DynamicAtlasEnum.Login, ArtResManager.Login_Res_Path);
		atlasToResPathDict.Add(DynamicAtlasEnum.Activity, ArtResManager.Activity_Res_Path);
		atlasToResPathDict.Add(DynamicAtlasEnum.Building, ArtResManager.Building_Res_Path);
		atlasToResPathDict.Add(DynamicAtlasEnum.LessUsed, ArtResManager.LessUsed_Res_Path);
		atlasToResPathDict.Add(DynamicAtlasEnum.Family, ArtResManager.Family_Res_Path);
		atlasToResPathDict.Add(DynamicAtlasEnum.WorldMap, ArtResManager.World_Map_Res_Path);
		atlasToResPathDict.Add(DynamicAtlasEnum.City, ArtResManager.City_Res_Path);
		atlasToResPathDict.Add(DynamicAtlasEnum.AttackCity, ArtResManager.AttackCity_Res_Path);
		atlasToResPathDict.Add(DynamicAtlasEnum.Faction, ArtResManager.Faction_Res_Path);
		
		atlasToResNameDict.Add(DynamicAtlasEnum.Login, "Login");
		atlasToResNameDict.Add(DynamicAtlasEnum.Activity, "Activity");
		atlasToResNameDict.Add(DynamicAtlasEnum.Building, "Building");
		atlasToResNameDict.Add(DynamicAtlasEnum.LessUsed, "LessUsed");
		atlasToResNameDict.Add(DynamicAtlasEnum.Family, "Family");
		atlasToResNameDict.Add(DynamicAtlasEnum.WorldMap, "WorldMap");
		atlasToResNameDict.Add(DynamicAtlasEnum.City, "City");
		atlasToResNameDict.Add(DynamicAtlasEnum.AttackCity, "AttackCity");
		atlasToResNameDict.Add(DynamicAtlasEnum.Faction, "Faction");
		
		// Only the Login loader may load before the scene is merged and the game has entered; the
		// others wait for CheckIfCanLoad to pass.
		foreach(KeyValuePair<DynamicAtlasEnum, string> kvp in atlasToResPathDict)
		{
			DynamicAtlasLoader tempLoader = new DynamicAtlasLoader(kvp.Key, kvp.Key == DynamicAtlasEnum.Login);
			
			atlasLoaderDict.Add(kvp.Key, tempLoader);
		}
		
		// These three atlases keep their bundle once loaded instead of unloading when unused. They
		// load right away only if their loader is already allowed to load; otherwise a later
		// request triggers the load.
		atlasLoaderDict[DynamicAtlasEnum.Building].EnableDynamicLoad	= false;
		atlasLoaderDict[DynamicAtlasEnum.Activity].EnableDynamicLoad	= false;
		atlasLoaderDict[DynamicAtlasEnum.Faction].EnableDynamicLoad		= false;
	}
	
	/// <summary>
	/// Wraps one sprite without a finish callback. Each call creates a new wrapper and adds new
	/// listener subscriptions, and the atlas is requested now only when the sprite is active,
	/// otherwise on its next activation.
	/// </summary>
	public void ProvideAtlasForSingleUISprite(DynamicAtlasEnum whichAtlas, global::UISprite whichSprite)
	{
		if(whichSprite == null)
		{
			return;
		}
		
		GameObjectWithDynamicSprites tempObjWithSprites	= new GameObjectWithDynamicSprites();
		tempObjWithSprites.gameObject					= whichSprite.gameObject;
		tempObjWithSprites.sprites						= new UISprite[] {whichSprite};
		tempObjWithSprites.Loader						= atlasLoaderDict[whichAtlas];
		
		// An existing ParticleActiveListener is reused, so one component serves every registration
		// on the GameObject.
		ParticleActiveListener tempPAL = whichSprite.gameObject.GetComponent<ParticleActiveListener>();
		if(tempPAL == null)
		{
			tempPAL = whichSprite.gameObject.AddComponent<ParticleActiveListener>();
		}
		
		tempPAL.Event_ActiveState_Changed += tempObjWithSprites.OnGameObjectActiveChanged;
		tempPAL.Event_Destroyed += tempObjWithSprites.OnGameObjectDestroyed;
		
		if(whichSprite.gameObject.activeInHierarchy)
		{
			atlasLoaderDict[whichAtlas].ProvideAtlas(tempObjWithSprites);
		}
	}
	
	public void ProvideAtlasForPrefab(DynamicAtlasEnum whichAtlas, UnityEngine.GameObject rootObject, UISprite[] sprites, Action LoadFinishCallback = null)
	{
		// A null root, or one already present in prefabObjectDict, is ignored.
		if(rootObject == null || prefabObjectDict.ContainsKey(rootObject))
		{
			return;
		}
		
		GameObjectWithDynamicSprites tempObjWithSprites	= new GameObjectWithDynamicSprites();
		tempObjWithSprites.gameObject					= rootObject;
		tempObjWithSprites.sprites						= sprites;
		tempObjWithSprites.Loader						= atlasLoaderDict[whichAtlas];
		tempObjWithSprites.OnAtlasLoadFinish			= LoadFinishCallback;
		
		ParticleActiveListener tempPAL = rootObject.GetComponent<ParticleActiveListener>();
		if(tempPAL == null)
		{
			tempPAL = rootObject.AddComponent<ParticleActiveListener>();
		}
		
		tempPAL.Event_ActiveState_Changed += tempObjWithSprites.OnGameObjectActiveChanged;
		tempPAL.Event_Destroyed += tempObjWithSprites.OnGameObjectDestroyed;
		
		if(rootObject.activeInHierarchy)
		{
			atlasLoaderDict[whichAtlas].ProvideAtlas(tempObjWithSprites);
		}
	}
	
	/// <summary>
	/// Keeps one wrapper per page and atlas in pageObjectDict. A repeat call reuses it and replaces
	/// only the callback, keeping the sprites array from the first call. The atlas is requested
	/// whatever the page's active state is, and the returned Atlas is null while the bundle is
	/// still loading; the callback runs once it arrives.
	/// </summary>
	public UIAtlas ProvideAtlasForPage(DynamicAtlasEnum whichAtlas, UnityEngine.GameObject pageObject, UISprite[] sprites, Action LoadFinishCallback)
	{
		if(pageObject == null)
		{
			UnityEngine.Debug.LogWarning("ProvideAtlasForPage : pageObject is Null");
			return null;
		}
		
		GameObjectWithDynamicSprites tempObjWithSprites = null;
		Dictionary<DynamicAtlasEnum, GameObjectWithDynamicSprites> tempDict = null;
		if(!pageObjectDict.TryGetValue(pageObject, out tempDict))
		{
			tempObjWithSprites	 			= new GameObjectWithDynamicSprites();
			tempObjWithSprites.gameObject	= pageObject;
			tempObjWithSprites.sprites		= sprites;
			tempObjWithSprites.Loader		= atlasLoaderDict[whichAtlas];
			tempObjWithSprites.OnAtlasLoadFinish = LoadFinishCallback;
			
			tempDict = new Dictionary<DynamicAtlasEnum, GameObjectWithDynamicSprites>();
			tempDict.Add(whichAtlas, tempObjWithSprites);
			pageObjectDict.Add(pageObject, tempDict);
		}
		else
		{
			if(!tempDict.TryGetValue(whichAtlas, out tempObjWithSprites))
			{
				tempObjWithSprites					= new GameObjectWithDynamicSprites();
				tempObjWithSprites.gameObject		= pageObject;
				tempObjWithSprites.sprites			= sprites;
				tempObjWithSprites.Loader			= atlasLoaderDict[whichAtlas];
				tempObjWithSprites.OnAtlasLoadFinish = LoadFinishCallback;
				
				tempDict.Add(whichAtlas, tempObjWithSprites);
			}
			else
			{
				tempObjWithSprites.OnAtlasLoadFinish = LoadFinishCallback;
			}
		}

		atlasLoaderDict[whichAtlas].ProvideAtlas(tempObjWithSprites);
		return tempObjWithSprites.Loader.Atlas;
	}
	
	public void CancelProvideAtlasForPage(DynamicAtlasEnum whichAtlas, UnityEngine.GameObject pageObject)
	{
		if(pageObject == null)
		{
			UnityEngine.Debug.LogWarning("CancelProvideAtlasForPage : pageObject is Null");
			return;
		}
		
		GameObjectWithDynamicSprites tempObjWithSprites = null;
		Dictionary<DynamicAtlasEnum, GameObjectWithDynamicSprites> tempDict = null;
		// Releases the loader's reference but leaves the entry in pageObjectDict, so a later
		// ProvideAtlasForPage reuses it; an unknown page or atlas is ignored.
		if(pageObjectDict.TryGetValue(pageObject, out tempDict) && tempDict.TryGetValue(whichAtlas, out tempObjWithSprites))
		{
			atlasLoaderDict[whichAtlas].CancelProvideAtlas(tempObjWithSprites);
		}
	}
}
