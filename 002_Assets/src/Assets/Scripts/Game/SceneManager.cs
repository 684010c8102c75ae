/*
 * Loads every UI scene in sceneNameList additively at the same time, waits until all of them have
 * finished, then merges the duplicate UI roots that each scene brings into this object's uiSystem
 * and uiCamera hierarchy. LoadScenes starts one coroutine per scene. Update polls the pooled
 * AsyncOperations every frame and, once all are done, raises Event_ScenesLoadFinish, moves
 * GameManager into the merge phase and starts MergeScenes. The load and merge counters drive
 * UpdateYellowSprite, which stretches the progress bar, and HideLoading fades the loading screen
 * out. The static accessors all read through instance, so Awake must have run before any of them
 * is used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;



public class SceneManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake; every static accessor and HideLoading go through it, so they depend on this
    /// component having woken.
    /// </summary>
    public static SceneManager instance;

    /// <summary>
    /// Holds one AsyncOperation per scene, added by LoadOneScene; Update compares its size with
    /// sceneNameList.Length to tell that every load has been started.
    /// </summary>
    List<AsyncOperation> loadingPool = new List<AsyncOperation>();

    void Awake()
    {
        instance = this;
        
        // Both progress events start as empty lambdas, so they are never null and are invoked
        // without checks; hooking the bar here makes each load or merge tick resize it.
        Event_ScenesLoadUpdated += UpdateYellowSprite;
        Event_ScenesMergeUpdated += UpdateYellowSprite;
    }

    void Start()
    {

    }
    /// <summary>
    /// Raised at most once each, and null-checked before raising because nothing in this class
    /// subscribes to them.
    /// </summary>
    public Action Event_ScenesLoadFinish;
    public Action Event_ScenesMergeFinish;

    /// <summary>
    /// Stays 50 until LoadScenes resets it to 0 and LoadOneScene counts it back up to one per
    /// scene; it is the denominator of the progress bar.
    /// </summary>
    int totalLoadedSceneCount = 50;
    public Action Event_ScenesMergeUpdated = () => { };
    public Action Event_ScenesLoadUpdated = () => { };

    


    /// <summary>
    /// 依次为CityDetail, CityLevelUp，Activity, ArmyGroup，ArmyInfo, ArmyTraining，ArmyTrainChoosing，ArmyAcademy，AttackCity，Altar，Battle，Building，City,Exchange,ExclusiveShop,FactionBattle,Family,GiftBag,GuideTarget,Task,HeroChoosing,HeroDetail,Hero,HeroGroup,HeroTraining,HeadIconChoosing,Mail,Main,Market,PlayerInfo,Population,PreBattle,Ranking,RechargeActivity,RechargeActivity2,Recharge,SecretShop,Tournament,Vassals,Vip,Workshop,WorldMap,WorldChat,FactionBattleShop
    /// </summary>
    string[] sceneNameList = {
		"CityDetailUIScene",
		"CityLevelUpUIScene",
		"ActivityUIScene",
		"ArmyGroupUIScene",
		"ArmyInfoUIScene",
		"ArmyTrainingUIScene",
		"ArmyTrainChoosingUIScene",
		"ArmyAcademyUIScene",
		"AttackCityUIScene",
		"AltarUIScene",
		"BattleUIScene",
		"BuildingUIScene",
		"CityUIScene",
		"ExchangeUIScene",
		"ExclusiveShopUIScene",
		"FactionBattleUIScene",
		"FamilyUIScene",
		"GiftBagUIScene",
		"GuideTargetUIScene",
		"TaskUIScene",
		"HeroChoosingUIScene",
		"HeroDetailUIScene",
		"HeroUIScene",
		"HeroGroupUIScene",
		"HeroTrainingUIScene",
		"HeadIconChoosingUIScene",
		"MailUIScene",
		"MainUIScene",
		"MarketUIScene",
		"PlayerInfoUIScene",
		"PopulationUIScene",
		"PreBattleScene",
		"RankingUIScene",
		"RechargeActivityUIScene",
		"RechargeActivity2UIScene",
		"RechargeUIScene",
		"SecretShopUIScene",
		"TournamentUIScene",
		"VassalsUIScene",
		"VipUIScene",
		"WorkshopUIScene",
		"WorldMapUIScene",
		"WorldChatUIScene",
		"FactionBattleShopUIScene"
		
    };

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static SceneManager Instance
    {
        get
        {
            return instance;
        }
    }

    public static int TotalLoadedSceneCount
    {
        get { return Instance.totalLoadedSceneCount; }
    }


    public static int TotalMergedSceneCount
    {
        get { return Instance.totalMergedSceneCount; }
    }

    public static int CurrentLoadedSceneCount
    {
        get { return Instance.currentLoadedSceneCount; }
    }

    public static int CurrentMergedSceneCount
    {
        get { return Instance.currentMergedSceneCount; }
    }

    public static bool SceneMerged
    {
        get { return Instance.sceneMerged; }
    }

    /// <summary>
    /// sceneLoaded makes the finish branch in Update run only once; sceneMerged is set only after
    /// MergeScenes has walked all objects.
    /// </summary>
    private bool sceneLoaded;
    private bool sceneMerged;

    private int currentLoadedSceneCount = 0;
    private int totalMergedSceneCount = 0;
    private int currentMergedSceneCount = 0;

    public UISprite loading;
    public UISprite whiteSprite;
    public UISprite yellowSprite;

    public GameObject uiSystem;
    public GameObject uiCamera;

    AssetBundle assetBundle;

    void Update()
    {
        // Returns until every scene's operation is in the pool, which also keeps Update idle
        // before LoadScenes runs, because the pool starts empty.
        if (loadingPool.Count != sceneNameList.Length)
        {
            return;
        }
        // Once sceneLoaded is true the && short-circuits, so IsAllSceneLoaded is no longer polled.
        if (!sceneLoaded && IsAllSceneLoaded())
        {
            sceneLoaded = true;
            Debug.Log("加载场景完成");
            if (Event_ScenesLoadFinish != null)
            {
                Event_ScenesLoadFinish();
            }
            GameManager.Phase = GamePhase.MergeGameScene;

            StartCoroutine(MergeScenes());
        }
    }

    /// <summary>
    /// Loads the scenes.
    /// </summary>
    public void LoadScenes()
    {
        Debug.Log("加载文本信息");
        DataManager.GetTextDatas(true);
        GameSystem.Instance.Init();

        Debug.Log("开始加载场景");
		GameManager.Phase = GamePhase.InitGameScene;
		//首先加载一次所有需要的场景.
        totalLoadedSceneCount = 0;
        // StartCoroutine runs each LoadOneScene up to its first yield immediately, so when this
        // loop ends the total equals sceneNameList.Length and the pool is full.
        for (int i = 0; i < sceneNameList.Length; i++)
        {
            StartCoroutine(LoadOneScene(sceneNameList[i]));
        }

    }

    IEnumerator LoadOneScene(string name)
    {
        totalLoadedSceneCount++;
        // Additive loading keeps the objects already in place; the yield only keeps the coroutine
        // alive, and completion is detected by polling in Update.
        AsyncOperation o = Application.LoadLevelAdditiveAsync(name);
        loadingPool.Add(o);
        yield return o;
    }

    bool IsAllSceneLoaded()
    {
        { 
            bool returnValue = true;
            int loadedSceneNum = 0;
            // ANDs the isDone flags while counting finished operations, and raises
            // Event_ScenesLoadUpdated once per finished scene on every call;
            // currentLoadedSceneCount is stored after the loop, so handlers run inside the loop
            // see the previous call's count.
            foreach (AsyncOperation o in loadingPool)
            {
                returnValue &= o.isDone;
                if (o.isDone)
                {
                    loadedSceneNum++;
                    Event_ScenesLoadUpdated();
                }

            }
            Debug.Log(string.Format("已加载场景：{0}/{1}", loadedSceneNum.ToString(), loadingPool.Count.ToString()));
            currentLoadedSceneCount = loadedSceneNum;
            return returnValue;
        }
    }

    /// <summary>
    /// Merges the scenes.
    /// </summary>
    /// <returns></returns>
    IEnumerator MergeScenes()
    {
        Debug.Log("开始合并场景");
        // Snapshot taken once, so objects destroyed below stay in the array; Unity's overloaded !=
        // makes destroyed objects compare equal to null, which is why each branch checks g !=
        // null.
        GameObject[] allObjects = FindObjectsOfType<GameObject>();
        int ct = 0;
        foreach (GameObject g in allObjects)
        {
            // Matches every other object that has uiSystem's name, the copy each loaded scene
            // carries; only these raise currentMergedSceneCount.
            if (g != null && g.name.Equals(uiSystem.name) && g != uiSystem)
            {
                currentMergedSceneCount++;
                Event_ScenesMergeUpdated();

                int systemChildCount = g.transform.childCount;
                // Uses GetChild(0) with a count captured up front: reparenting removes the child
                // from g, so index 0 is always the next child, whereas indexing by i would skip
                // every second one.
                for (int i = 0; i < systemChildCount; i++)
                {
                    
						Transform childTransform = g.transform.GetChild(0);
						childTransform.parent = uiSystem.transform;
						
				}
                // Destroying the whole NGUI root of the copy also destroys objects that are still
                // ahead in allObjects, and the null checks then skip them.
                DestroyImmediate(NGUITools.GetRoot(g));
            }

            if (g != null && g.name.Equals(uiCamera.name) && g != uiCamera.gameObject)
            {
                for (int i = 0; i < g.transform.childCount; i++)
                {
                    Transform layerTransform = g.transform.GetChild(i);
                    // Layers are matched by name; if uiCamera has no layer of that name this is
                    // null, and the moved children become scene roots.
                    Transform targetLayerTransform = uiCamera.transform.FindChild(layerTransform.name);


                    int childCount = layerTransform.childCount;
                    for(int j=0; j< childCount; j++)
                    {
                        // Again GetChild(0), because each move shrinks layerTransform; localScale
                        // is reset to one after reparenting.
                        Transform layerChild = layerTransform.GetChild(0);
                        layerChild.transform.parent = targetLayerTransform;
                        layerChild.transform.localScale = Vector3.one;
                    }
                    
                }
                DestroyImmediate(NGUITools.GetRoot(g));

                // Only camera merges are counted: ct goes 1, 2, 3, and on the third the coroutine
                // yields a frame and restarts the count; uiSystem merges never yield.
                ct++;
                if (ct > 2)
                {
                    ct = 0;
                    yield return 0;
                }
                
            }
            

        }

        sceneMerged = true;
        if (Event_ScenesMergeFinish != null)
        {
            Debug.Log("合并场景完成");
            Event_ScenesMergeFinish();
        }
    }

    public void LoadLoadingAtlas()
    {
        // Asynchronous; BundleRequestFinished receives the bundle later.
        ArtResManager.LoadAtlasRes(ArtResManager.Login_Res_Path, new ArtResManager.LoadBandleFinishedHandler(BundleRequestFinished));
    }

    void BundleRequestFinished(string error, string text, AssetBundle recieveBundle)
    {
        // Logs error and text as given and keeps the bundle; a null bundle returns early and
        // leaves the atlas unchanged, otherwise the UIAtlas on the bundle's Login prefab goes to
        // the loading sprite.
        Debug.Log(error);
        Debug.Log(text);
        assetBundle = recieveBundle;
        if (assetBundle == null)
        {
            Debug.LogError("Load asset bundle error!");
            return;
        }
        loading.atlas = (assetBundle.Load("Login", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
    }

    public static void HideLoading()
    {
        // The three sprites leave differently: loading fades over 0.6s, whiteSprite is forced
        // opaque and then eases out over 0.35s, and yellowSprite hides at once; each fade
        // deactivates its object through a one-shot onFinished callback.
        TweenAlpha tweenFade = TweenAlpha.Begin(Instance.loading.gameObject, 0.6f, 0f);
        tweenFade.enabled = true;
        tweenFade.PlayForward();
        EventDelegate.Add(tweenFade.onFinished, () =>
        {
            Instance.loading.gameObject.SetActive(false);
        }, true);

        Instance.whiteSprite.alpha = 1;
        TweenAlpha tweenWhiteFade = TweenAlpha.Begin(Instance.whiteSprite.gameObject, 0.35f, 0f);
        tweenWhiteFade.method = UITweener.Method.EaseOut;
        EventDelegate.Add(tweenWhiteFade.onFinished, () =>
        {
            Instance.whiteSprite.gameObject.SetActive(false);
        }, true);

        Instance.yellowSprite.gameObject.SetActive(false);
    }

    void UpdateYellowSprite()
    {
        // Lerp's t is (loaded + merged) / total * 0.5, so loading alone fills at most half of the
        // 720 width: with a total of 44, 22 loaded and 0 merged give 0.25, or 180, and all 44
        // loaded give 360; Mathf.Lerp clamps t to 0..1.
        yellowSprite.width = Convert.ToInt32(Mathf.Lerp(0, 720, Convert.ToSingle(CurrentLoadedSceneCount + CurrentMergedSceneCount) / TotalLoadedSceneCount * 0.5f));
    }
}
