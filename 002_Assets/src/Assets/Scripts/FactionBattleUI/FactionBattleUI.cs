/*
 * Runs the faction battle screen, which has three page groups: a chapter or room list, a join page
 * that compares the two factions, and a battle map. Server replies to the enter, summary, join,
 * buff purchase and rank requests are parsed into shared state: faction1, faction2, fbMyInfo,
 * sites, factionRoomDatas, the current phase and the phase end time. The Refresh methods then copy
 * that state into labels, sliders and buttons. ShowPage decides which page group is active. Start
 * must run first, because it sets the static instance that the static members and the CurrentPhase
 * setter use, and it creates the map and my-info objects. Chapter rows and PK log rows are pooled
 * through recycle queues instead of being destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using SimpleJson;
using SLGSanGuo.DataClass;

public class FactionBattleUI : BaseUI
{

    /// <summary>
    /// Same value as the literal 506 that RefreshPointer multiplies by the slider value.
    /// </summary>
    private const float pointerLength = 506f;
    /// <summary>
    /// Set in Start. The CurrentPhase setter, RefreshMyInfo, ShowMyArrivePrompt and the item pools
    /// all reach the UI through this reference, so they need Start to have run.
    /// </summary>
    public static FactionBattleUI instance;

    public UILabel btnJoinLabelA, btnJoinLabelB;
    public GameObject joinButton1, joinButton2;

    /// <summary>
    /// Reset to null in Start and whenever the page is hidden. SetPageVisible requests the Faction
    /// atlas again only while this is null.
    /// </summary>
    public UIAtlas factionAtlas;//势力战地图Atlas;
    /// <summary>
    /// AfterLoadAtlas gives each of these sprites the loaded faction atlas.
    /// </summary>
    public UISprite[] dynamicSprites;//使用势力战地图Atlas的sprite。
    /// <summary>
    /// Start passes these to DynamicAtlasProvider together with the Building atlas.
    /// </summary>
    public UISprite[] dynamicBuildingSprites;//使用building的sprite。

    public UILabel mapTitleNameLabel;
    public UILabel factionBattleNameLabel;
    public UILabel phaseInfo;
    /// <summary>
    /// ShowPage makes exactly one of these three page groups, and its matching button group below,
    /// active.
    /// </summary>
    public GameObject pageChapterList;
    public GameObject pageJoinBattle;
    public GameObject pageMap;

    public GameObject pageChapterButtons;
    public GameObject pageJoinButtons;
    public GameObject pageMapButtons;

    /// <summary>
    /// Parent for pooled chapter rows and PK log rows that are not in use. The pool methods move
    /// items here instead of destroying them.
    /// </summary>
    public Transform recycle;
    public UILabel mapPhaseLabel;
    public UIGrid chapterList;
    public UIScrollView chapterListScrollView;
    public GameObject rankPageBar;
    public GameObject rankBarInfo;
    public UIButtonStateEx rankRewardButtonState;

    /// <summary>
    /// The buttons in this group are shown or repositioned by AdjustPagePos and RefreshPhaseInfo,
    /// depending on the battle type.
    /// </summary>
    [HeaderAttribute("进入战场前")]
    public GameObject worldRankButton;
    public UISprite worldRankButtonSprite;
    public GameObject shopButton;
    public GameObject commonRankButton;

    public HeadIconForScaleItem headIconItemA;
    public HeadIconForScaleItem headIconItemB;
    public UILabel leaderNameLabelA;
    public UILabel leaderNameLabelB;
    public UILabel powerLabelA;
    public UILabel powerLabelB;
    public UILabel joinPlayerCountLabelA;
    public UILabel joinPlayerCountLabelB;
    public UILabel buffLabelA;
    public UILabel buffLabelB;
    public UILabel rewardMultipleLabelA;
    public UILabel rewardMultipleLabelB;
    public UILabel totalPowerLabelA;
    public UILabel totalPowerLabelB;
    /// <summary>
    /// powerSliderA, powerSliderB, sliderAForeBG and sliderBForeBG are the bar graphics for sliderA
    /// and sliderB. RefreshBaseInfo colours the two foregrounds red and blue.
    /// </summary>
    public UISprite powerSliderA;
    public UISprite powerSliderB;
    public UISprite sliderAForeBG;
    public UISprite sliderBForeBG;

    /// <summary>
    /// sliderA and sliderB show each faction's power and are set by RefreshABInfo. RefreshPointer
    /// reads factionBattleSlider.
    /// </summary>
    [HeaderAttribute("战场表现")]
    public UISprite btnMyTroopDeadSprite;
    public UISlider sliderA;
    public UISlider sliderB;
    public UISlider factionBattleSlider;
    public UISprite pointer;

    public FBBuffBuyDialog buyBuffDlg;

    public FactionBattleSiteDetailPage siteDetailPage;
    public FactionBattleTroopDetailPage troopDetailPage;
    public FactionBattleTeamApplyPage teamApplyPage;

    /// <summary>
    /// Found in Start by the child paths "MyInfoItem" and "MyInfoItem/Actor" under the my-info
    /// prefab instance. RefreshHorsePosition moves this object and SetMyInfoItemRotation flips its
    /// sprite.
    /// </summary>
    [HideInInspector]
    public GameObject myInfoItem;
    [HideInInspector]
    public UISprite myInfoItemSprite;

    public GameObject worldChatButton;
    public GameObject worldChatActive;
    public GameObject worldChatDeactive;

    public UILabel arrivePromptLabel;
    /// <summary>
    /// Room id used when the map page is closed and the room is entered again.
    /// </summary>
    int currentRoomID;

    public GameObject victualerShipObject;
    public UIGrid victualerGrid;

    /// <summary>
    /// Last visibility requested through SetPageVisible. AfterLoadAtlas checks it because the atlas
    /// can finish loading after the page has already been hidden again.
    /// </summary>
    bool mPageVisible = false;
    /// <summary>
    /// Static, so the chapter id is kept across instances. It is overwritten from "factionID" on
    /// every successful enter reply, and RefreshBaseInfo uses it to build localisation keys such as
    /// fb_map_title_{id}.
    /// </summary>
    private static int currentFBID = 0;
    /// <summary>
    /// Holds the own rank and the reward-received flag from FactionRankListGetFinish.
    /// ButtonRankRewardOnClick and RefreshRankRewardGainButton read the flag.
    /// </summary>
    SelfRankData selfRankData = new SelfRankData();
    /// <summary>
    /// Rebuilt once per room in FactionBattleGetOverSeaDataFinish, so after parsing it refers to
    /// the last room read.
    /// </summary>
    private FactionRoomData factionRoomData = new FactionRoomData();
    /// <summary>
    /// Room list for the world battle. It is filled by FactionBattleGetOverSeaDataFinish and turned
    /// into chapter rows by RefreshChpaterItemList.
    /// </summary>
    private List<FactionRoomData> factionRoomDatas = new List<FactionRoomData>();
    FactionBattleData currentFBData;
    public static int currentFactionType = -1;
    /// <summary>
    /// Static phase that starts as Join. Assign it through CurrentPhase so the UI side effects in
    /// the setter run.
    /// </summary>
    private static FactionBattlePhase currentPhase = FactionBattlePhase.Join;
    /// <summary>
    /// Server time in milliseconds at which the current phase ends. GetCurrentPhaseLeftTime
    /// subtracts the current server time from it.
    /// </summary>
    long currentPhaseEndTime;
    /// <summary>
    /// Battle round number. It comes from "cycle" in the enter replies and from "cycleNow" in the
    /// summary reply.
    /// </summary>
    int cycle;
    string timeFormatStr;
    string phaseStr;
    string leftStr;
    /// <summary>
    /// Power total, player count and buff of each side. The enter, join and buy-buff replies
    /// overwrite them, and RefreshBaseInfo and RefreshABInfo read them.
    /// </summary>
    Faction faction1 = new Faction();
    Faction faction2 = new Faction();
    /// <summary>
    /// Map sites keyed by their client-side site id. FactionBattleSummaryFinish clears and refills
    /// it on every successful summary.
    /// </summary>
    Dictionary<int, FactionBattleSite> sites = new Dictionary<int, FactionBattleSite>();

    public static int CurrentChapterID
    {
        get { return currentFBID; }
        set
        {
            currentFBID = value;
        }
    }

    /// <summary>
    /// Setting the phase updates the phase text and join buttons, clears all PK logs, and switches
    /// the battlefield to night in Rest and shows the armies in Fight. If the map page is open, it
    /// also requests a new battle summary and redraws the map when the reply code is OK. This needs
    /// instance to be set.
    /// </summary>
    public static FactionBattlePhase CurrentPhase
    {
        get { return currentPhase; }
        set
        {
            currentPhase = value;
            instance.RefreshPhaseInfo();
            FactionBattlePKLog.ClearAllPKLogs();


            FactionBattleBattleFieldPage.SetNight(currentPhase == FactionBattlePhase.Rest);

            FactionBattleBattleFieldPage.ShowArmys(currentPhase == FactionBattlePhase.Fight);
            {
                FactionBattleType factionBattleType = Player.FactionBattleType;
                Action<SimpleJson.JsonObject> callBack = delegate(SimpleJson.JsonObject summaryData)
                {
                    instance.FactionBattleSummaryFinish(summaryData);
                    if (NetworkManager.CODE_OK == Convert.ToInt32(summaryData["code"]))
                    {
                        instance.RefreshMapInfo();
                    }
                };
                // The summary is requested only while the map is on screen. On other pages the
                // phase change only updates labels and buttons.
                if (instance.pageMap.activeSelf)
                {
                    NetworkManager.FactionBattleSummary(factionBattleType, callBack);
                }
            }
        }
    }
    static FactionBattleMyInfo fbMyInfo = null;
    public static FactionBattleMyInfo FBMyInfo
    {
        get { return fbMyInfo; }
        set { fbMyInfo = value; }
    }

    /// <summary>
    /// Reads or writes the buff of whichever faction the player belongs to. The getter returns -1
    /// and the setter does nothing when fbMyInfo.factionId is neither Faction1 nor Faction2.
    /// </summary>
    public int MyFactionBuff
    {
        get
        {
            if (fbMyInfo.factionId == FactionID.Faction1)
            {
                return faction1.buffNow;
            }
            else if (fbMyInfo.factionId == FactionID.Faction2)
            {
                return faction2.buffNow;
            }
            return -1;
        }
        set
        {
            if (fbMyInfo.factionId == FactionID.Faction1)
            {
                faction1.buffNow = value;
            }
            else if (fbMyInfo.factionId == FactionID.Faction2)
            {
                faction2.buffNow = value;
            }
        }
    }

    GameObject fbMapPrefab;
    FactionBattleMap fctBattleMap;
    public FactionBattleMap FctBattleMap
    {
        get { return fctBattleMap; }
        set { fctBattleMap = value; }
    }

    GameObject fbMyInfoPrefab;

    public Dictionary<int, FactionBattleSite> Sites
    {
        get { return sites; }
        set { sites = value; }
    }

    private static bool showPKLog = false;
    public static bool ShowPKLog
    {
        get { return showPKLog; }
        set { showPKLog = value; }
    }

    /// <summary>
    /// Shared pool for attack progress rows. PKLogItemList holds the rows in use and
    /// RecycledPkLogItemQueue holds spare rows parked under recycle. AddPKLogItem and
    /// AddFactionBattleListItem both draw from this pool.
    /// </summary>
    private static GameObject attackCityProgressItemPrefab = null;
    private static List<AttackCityProgressItem> pkLogItemList = new List<AttackCityProgressItem>();
    public static List<AttackCityProgressItem> PKLogItemList { get { return pkLogItemList; } }
    private static Queue<AttackCityProgressItem> recycledPkLogItemQueue = new Queue<AttackCityProgressItem>();
    public static Queue<AttackCityProgressItem> RecycledPkLogItemQueue { get { return recycledPkLogItemQueue; } }

    /// <summary>
    /// Pool for chapter rows, with the same list-and-queue scheme as the PK log pool. The prefab is
    /// loaded once in Init.
    /// </summary>
    private static GameObject factionBattleChapterItemPrefab = null;
    private static List<FactionBattleChapterItem> chapterItemList = new List<FactionBattleChapterItem>();
    private static Queue<FactionBattleChapterItem> recycledChapterItemQueue = new Queue<FactionBattleChapterItem>();


    public FactionBattleData CurrentFBData
    {
        get
        {
            return currentFBData;
        }
        set
        {
            currentFBData = value;
        }
    }

    public int CurrentRoomID
    {
        get
        {
            return currentRoomID;
        }
        set
        {
            currentRoomID = value;
        }
    }

    //初始化

    // Use this for initialization
    void Start()
    {
        // Registers this component with UISystem and as the static instance before anything that
        // depends on instance.
        UISystem.Instance.factionBattleUI = this;

        instance = this;

        // Cleared so that the first SetPageVisible(true) starts loading the faction atlas.
        factionAtlas = null;

        pageGameObject.SetActive(false);

        rankPageBar.SetActive(false);

        buyBuffDlg.gameObject.SetActive(false);

        siteDetailPage.Init();

        troopDetailPage.Init();

        teamApplyPage.Init();

        fbMapPrefab = Resources.Load("Prefab/FactionBattleMap") as GameObject;
        fbMyInfoPrefab = Resources.Load("Prefab/FactionBattleMyInfo") as GameObject;
        // The map is created as a child of pageMap, and the my-info object is created under the
        // map's second scale helper, so both follow the map's position and scale.
        FctBattleMap = NGUITools.AddChild(pageMap, fbMapPrefab).GetComponent<FactionBattleMap>();
        FctBattleMap.transform.localPosition = new Vector3(0f, 0f, 0f);
        fbMyInfo = NGUITools.AddChild(FctBattleMap.mapScaleHelper2.gameObject, fbMyInfoPrefab).GetComponent<FactionBattleMyInfo>();
        myInfoItem = fbMyInfo.transform.Find("MyInfoItem").gameObject;
        myInfoItemSprite = fbMyInfo.transform.Find("MyInfoItem/Actor").GetComponent<UISprite>();
        // The marker stays hidden until RefreshHorsePosition places it.
        ShowMyInfo(false);
        // When the quit-queue event fires, the UI returns to the chapter list.
        Event_QuitQueue += HandleThisQuitQueue;

        DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Building, this.gameObject, dynamicBuildingSprites, null);
    }

    /// <summary>
    /// Handler subscribed in Start. The cityUI argument is not read.
    /// </summary>
    void HandleThisQuitQueue(BaseUI cityUI)
    {
        ShowPage(FactionBattlePages.chapterPage);
    }

    //UI控制

    public void ShowPage(FactionBattlePages pages)
    {
        pageChapterList.SetActive(pages == FactionBattlePages.chapterPage);
        pageChapterButtons.SetActive(pages == FactionBattlePages.chapterPage);
        rankPageBar.SetActive(false);

        if (pages == FactionBattlePages.chapterPage)
        {

            // All rows go back to the pool first, so repeated visits do not pile up duplicate
            // rows.
            RemoveAllChapterItems();
            RefreshChpaterItemList();
            AdjustPagePos();

        }
        else if (pages == FactionBattlePages.joinPage)
        {
            AdjustPagePos();
        }

        if (pages == FactionBattlePages.fightPage)
        {

            FctBattleMap.AdjustMap();
        }

        pageMap.SetActive(pages == FactionBattlePages.fightPage);
        pageMapButtons.SetActive(pages == FactionBattlePages.fightPage);


        pageJoinBattle.SetActive(pages == FactionBattlePages.joinPage);
        pageJoinButtons.SetActive(pages == FactionBattlePages.joinPage);
    }

    /// <summary>
    /// Arranges the bottom buttons for the battle type. The common battle shows the common rank
    /// button and moves the shop to x = -120. The world battle shows the world rank button at x =
    /// 200 and the shop at the origin. In the world battle, the join button for the player's own
    /// faction is shown only when fbMyInfo.registered is 0.
    /// </summary>
    void AdjustPagePos()
    {
        if (Player.FactionBattleType == FactionBattleType.commonFaction)
        {
            worldRankButton.SetActive(false);
            shopButton.transform.localPosition = new Vector3(-120, 0, 0);
            commonRankButton.SetActive(true);
        }
        else
        {
            commonRankButton.SetActive(false);
            shopButton.transform.localPosition = Vector3.zero;
            worldRankButton.SetActive(true);
            worldRankButton.transform.localPosition = new Vector3(200, 0, 0);

            if (fbMyInfo.registered == 0)
            {
                joinButton2.SetActive(false);
                joinButton1.SetActive(false);
                if (FBMyInfo.factionId == FactionID.Faction2)
                {
                    joinButton2.SetActive(true);
                }
                else if (FBMyInfo.factionId == FactionID.Faction1)
                {
                    joinButton1.SetActive(true);
                }
            }
            else
            {
                joinButton2.SetActive(false);
                joinButton1.SetActive(false);

            }
        }
    }

    /// <summary>
    /// Fills the chapter grid from pooled rows. The common battle gets one row per configured
    /// battle. The world battle gets one row per room in factionRoomDatas, and each row is matched
    /// to the configured battle whose ID equals the room's battleID.
    /// </summary>
    public void RefreshChpaterItemList()
    {
        if (Player.FactionBattleType == FactionBattleType.commonFaction)
        {

            FactionBattleDatas factionBattleDatas = DataManager.GetFactionBattleDatas();
            foreach (FactionBattleData fbData in factionBattleDatas.list)
            {
                FactionBattleChapterItem item = AddChapterItem(chapterList);
                item.ChapterData = fbData;

                item.Event_ItemOnClick = ChapterItemOnClick;

                item.gameObject.SetActive(true);
            }
            // Reposition first, then reset the scroll view, then scroll by -374 plus 155 for each
            // unit of the last three digits of currentFBID. For example, currentFBID 1003 gives
            // -374 + 465 = 91 upward.
            chapterList.Reposition();
            chapterListScrollView.ResetPosition();
            chapterListScrollView.MoveRelative(new Vector3(0f, -135 - 239, 0f) + (currentFBID % 1000) * 155 * Vector3.up);
        }
        else
        {
            FactionBattleDatas factionBattleDatas = DataManager.GetFactionBattleDatas();
            for (int i = 0; i < factionRoomDatas.Count; i++)
            {
                FactionBattleChapterItem item = AddChapterItem(chapterList);
                item.chapterRoomData = factionRoomDatas[i];
                item.chapterRoomData.InitPlatformList();

                // A room whose battleID matches no configured battle keeps whatever ChapterData
                // and click handler the pooled row had before.
                foreach (FactionBattleData fbData in factionBattleDatas.list)
                {
                    if (fbData.ID == item.chapterRoomData.battleID)
                    {
                        item.ChapterData = fbData;

                        item.Event_ItemOnClick = ChapterItemOnClick;
                    }
                }
                // Rooms with enable 0 still take a row, but the row stays inactive.
                if (item.chapterRoomData.enable == 0)
                {
                    item.gameObject.SetActive(false);
                }
                else
                {
                    item.gameObject.SetActive(true);
                }

            }
            chapterList.Reposition();
            chapterListScrollView.ResetPosition();
        }
    }

    /// <summary>
    /// In the world battle a click enters that room, and a successful reply loads the page data and
    /// builds the map. In the common battle only the row of the current chapter id opens the join
    /// page, and clicks on other rows do nothing.
    /// </summary>
    public void ChapterItemOnClick(int roomID, int chapterId)
    {
        if (Player.FactionBattleType == FactionBattleType.worldFaction)
        {
            NetworkManager.FactionEnter(roomID, Player.FactionBattleType, delegate(SimpleJson.JsonObject data)
            {
                FactionBattleOverSeaEnterFinish(data);
                if (NetworkManager.CODE_OK == Convert.ToInt32(data["code"]))
                {
                    FactionBattleOverSeaEnterGetDataFinish();
                    fctBattleMap.CreateMap();
                }
            });
        }
        else if (chapterId == CurrentChapterID)
        {
            ShowPage(FactionBattlePages.joinPage);
        }

    }

    // 页面初始化
    public void Init()
    {
        FactionBattleBattleFieldPage.Init();

        if (attackCityProgressItemPrefab == null)
        {
            attackCityProgressItemPrefab = Resources.Load("Prefab/AttackCityProgressItem") as GameObject;
        }

        if (factionBattleChapterItemPrefab == null)
        {
            factionBattleChapterItemPrefab = Resources.Load("Prefab/FactionBattleChapterItem") as GameObject;
        }

        ShowPage(FactionBattlePages.chapterPage);
        timeFormatStr = TextManager.GetText("time_style_ddhhmmss_");
        // The phase text key is built from the numeric phase value, for example fb_phase_2 for the
        // phase whose value is 2.
        phaseStr = TextManager.GetText(string.Format("fb_phase_{0}", (int)currentPhase));
        leftStr = TextManager.GetText("left");
    }

    /// <summary>
    /// Switches to the common battle and enters it, passing the numeric value of the battle type as
    /// the room id. On an OK reply the shared state is filled and the page is shown. The show
    /// argument is not read.
    /// </summary>
    public void Enter(bool show)
    {
        Player.FactionBattleType = FactionBattleType.commonFaction;
        NetworkManager.FactionEnter((int)Player.FactionBattleType, Player.FactionBattleType, delegate(SimpleJson.JsonObject data)
        {
            FactionEnterFinish(data);
            if (NetworkManager.CODE_OK == Convert.ToInt32(data["code"]))
                FactionBattleOverSeaEnterGetDataFinish();
        });
    }

    /// <summary>
    /// Showing starts the faction atlas load when needed, with AfterLoadAtlas as the callback, and
    /// shows the page. Hiding tells the server the player left, frees both atlases, clears
    /// factionAtlas so the next show loads it again, and brings back the main and army group UIs
    /// while hiding the city UI.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {

        mPageVisible = visible;
        if (visible)
        {
            if (factionAtlas == null)
            {
                DynamicAtlasProvider.Instance.ProvideAtlasForPage(DynamicAtlasEnum.Faction, pageGameObject, dynamicSprites, AfterLoadAtlas);
            }

            UISystem.PopPage(0);
            base.SetPageVisible(visible, 0, 0);
        }
        else
        {
            NetworkManager.FactionLeave(Player.FactionBattleType, null);
            base.SetPageVisible(false, 0, 0);

            FctBattleMap.CancelMapAtlas();

            DynamicAtlasProvider.Instance.CancelProvideAtlasForPage(DynamicAtlasEnum.Faction, pageGameObject);
            factionAtlas = null;

            UISystem.PopPage(0);

            UISystem.Instance.mainUI.SetPageVisible(true, 0, 0);
            UISystem.Instance.cityUI.SetPageVisible(false, 0, 0);
            UISystem.Instance.armyGroupUI.SetPageVisible(true, 0, 0);
        }

    }

    /// <summary>
    /// Runs when the faction atlas is ready. The page state is checked again through mPageVisible
    /// because it may have changed during loading. If the page is still visible, the common battle
    /// builds its map here. If the loader has no Faction entry, factionAtlas stays null and the
    /// sprites are given null.
    /// </summary>
    void AfterLoadAtlas()
    {
        base.SetPageVisible(mPageVisible, 0, 0);
        if (mPageVisible == true)
        {
            UISystem.PopPage(0);
            base.SetPageVisible(mPageVisible, 0, 0);

            if (Player.FactionBattleType == FactionBattleType.commonFaction)
            {
                FctBattleMap.CreateMap();
            }

            if (DynamicAtlasProvider.atlasLoaderDict.ContainsKey(DynamicAtlasEnum.Faction))
            {
                factionAtlas = DynamicAtlasProvider.atlasLoaderDict[DynamicAtlasEnum.Faction].Atlas;
            }
            foreach (UISprite sprite in dynamicSprites)
            {
                sprite.atlas = factionAtlas;
            }
        }

    }

    /// <summary>
    /// Updates the countdown every frame while the page is visible.
    /// </summary>
    public void Update()
    {
        if (IsVisible)
        {
            RefreshPhaseTime();
        }
    }

    /// <summary>
    /// Fills the titles, commander heads, leader names and buff labels from currentFBID,
    /// CurrentFBData and the two factions. CurrentFBData must be set first. Each head icon id is
    /// the commander value plus 20000.
    /// </summary>
    public void RefreshBaseInfo()
    {
        mapTitleNameLabel.text = TextManager.GetText(string.Format("fb_map_title_{0}", currentFBID));
        factionBattleNameLabel.text = TextManager.GetText(string.Format("fb_map_title_{0}", currentFBID));
        headIconItemA.HeadIconId = 20000 + CurrentFBData.Commander1;
        headIconItemB.HeadIconId = 20000 + CurrentFBData.Commander2;
        leaderNameLabelA.text = TextManager.GetText(string.Format("fb_faction_1_{0}", currentFBID)) + TextManager.GetText("fb_leader_name");
        leaderNameLabelB.text = TextManager.GetText(string.Format("fb_faction_2_{0}", currentFBID)) + TextManager.GetText("fb_leader_name");
        // buffNow is stored in tenths of a percent, so a buffNow of 25 is shown as 2.5%.
        buffLabelA.text = string.Format("{0}: {1:0.0}%", TextManager.GetText("fb_buff"), faction1.buffNow * 0.1f);
        buffLabelB.text = string.Format("{0}: {1:0.0}%", TextManager.GetText("fb_buff"), faction2.buffNow * 0.1f);

        sliderAForeBG.color = Color.red;
        sliderBForeBG.color = new Color32(30, 144, 255, 255);
    }

    /// <summary>
    /// Once the phase end time has passed, the TimeSpan is negative and every component it prints
    /// is negative too.
    /// </summary>
    public void RefreshPhaseTime()
    {
        TimeSpan ts = GetCurrentPhaseLeftTime();
        string timeStr = string.Format(timeFormatStr, ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
        phaseInfo.text = string.Format("[00AAA5]{0}  {1}: {2}[-]", phaseStr, leftStr, timeStr);
    }

    /// <summary>
    /// Shows the join buttons only during Join. In the common battle both buttons appear, with
    /// labels, while the player has no faction. In the world battle only the own faction's button
    /// appears, and only while fbMyInfo.registered is 0. Every other phase hides both buttons and
    /// both labels.
    /// </summary>
    public void RefreshPhaseInfo()
    {
        phaseStr = TextManager.GetText(string.Format("fb_phase_{0}", (int)currentPhase));
        mapPhaseLabel.text = phaseStr;

        if (currentPhase == FactionBattlePhase.Join)
        {
            btnJoinLabelA.gameObject.SetActive(true);
            btnJoinLabelB.gameObject.SetActive(true);
            commonRankButton.SetActive(false);

            if (Player.FactionBattleType == FactionBattleType.commonFaction)
            {
                commonRankButton.SetActive(true);
                // In the common battle, joinButton2 takes the world rank button's position.
                joinButton2.transform.localPosition = worldRankButton.transform.localPosition;
                if (fbMyInfo.factionId == FactionID.None)
                {
                    joinButton1.SetActive(true);
                    joinButton2.SetActive(true);
                    btnJoinLabelA.gameObject.SetActive(true);
                    btnJoinLabelB.gameObject.SetActive(true);

                    btnJoinLabelA.text = TextManager.GetText("fb_btn_join") + TextManager.GetText(string.Format("fb_faction_1_{0}", currentFBID));
                    btnJoinLabelB.text = TextManager.GetText("fb_btn_join") + TextManager.GetText(string.Format("fb_faction_2_{0}", currentFBID));
                }
                else
                {
                    joinButton1.SetActive(false);
                    joinButton2.SetActive(false);
                }
            }
            else
            {
                commonRankButton.SetActive(false);
                worldRankButton.SetActive(true);
                if (fbMyInfo.factionId == FactionID.None)
                {
                    joinButton2.SetActive(false);
                    joinButton1.SetActive(false);

                }
                if (fbMyInfo.factionId == FactionID.Faction1)
                {
                    joinButton2.transform.localPosition = worldRankButton.transform.localPosition;
                    btnJoinLabelA.text = TextManager.GetText("fb_btn_join") + TextManager.GetText(string.Format("fb_faction_1_{0}", currentFBID));
                    btnJoinLabelB.text = TextManager.GetText("fb_btn_join") + TextManager.GetText(string.Format("fb_faction_2_{0}", currentFBID));
                    joinButton2.SetActive(false);
                    joinButton1.SetActive(false);
                    if (fbMyInfo.registered == 0)
                    {
                        joinButton1.SetActive(true);
                    }
                }
                else if (fbMyInfo.factionId == FactionID.Faction2)
                {
                    // For Faction2, joinButton2 moves to joinButton1's position, so the single
                    // visible button sits in the same place for either faction.
                    joinButton2.transform.localPosition = joinButton1.transform.localPosition;

                    joinButton2.SetActive(false);
                    joinButton1.SetActive(false);
                    btnJoinLabelA.text = TextManager.GetText("fb_btn_join") + TextManager.GetText(string.Format("fb_faction_1_{0}", currentFBID));
                    btnJoinLabelB.text = TextManager.GetText("fb_btn_join") + TextManager.GetText(string.Format("fb_faction_2_{0}", currentFBID));
                    if (fbMyInfo.registered == 0)
                    {
                        joinButton2.SetActive(true);
                    }
                }
            }

        }
        else
        {
            joinButton1.SetActive(false);
            joinButton2.SetActive(false);
            btnJoinLabelA.gameObject.SetActive(false);
            btnJoinLabelB.gameObject.SetActive(false);
        }
    }

    void RefreshCurrentPhase(JsonObject data)
    {

    }

    /// <summary>
    /// Sets the two power bars and the reward multipliers. If both totals are below 500 × 200000 =
    /// 100,000,000, each bar is its total divided by that cap, so 25,000,000 gives 0.25. Otherwise
    /// the stronger side's bar is full and the weaker side's bar is the ratio of the two totals.
    /// </summary>
    public void RefreshABInfo()
    {
        int initValue = 500;
        int maxValue = 200000;
        int maxPowerTotal = maxValue * initValue;
        if (faction1.powerTotal < maxPowerTotal && faction2.powerTotal < maxPowerTotal)
        {
            sliderA.value = (float)faction1.powerTotal / (float)maxValue / (float)initValue;
            sliderB.value = (float)faction2.powerTotal / (float)maxValue / (float)initValue;
        }
        else if (faction1.powerTotal >= faction2.powerTotal)
        {
            sliderA.value = 1;
            sliderB.value = (float)faction2.powerTotal / (float)faction1.powerTotal;
        }
        else
        {
            sliderB.value = 1;
            sliderA.value = (float)faction1.powerTotal / (float)faction2.powerTotal;
        }

        powerLabelA.text = string.Format("{0}: {1}", TextManager.GetText("army_force_total"), faction1.powerTotal);
        powerLabelB.text = string.Format("{0}: {1}", TextManager.GetText("army_force_total"), faction2.powerTotal);
        joinPlayerCountLabelA.text = string.Format("{0}: {1}", TextManager.GetText("fb_join_player"), faction1.playerCount);
        joinPlayerCountLabelB.text = string.Format("{0}: {1}", TextManager.GetText("fb_join_player"), faction2.playerCount);
        // The stronger side, or either side on a tie, gets a multiplier of 1. The weaker side gets
        // stronger total divided by its own total, or 1 if its total is 0. Both are capped at 2,
        // so 1500 against 1000 gives 1.50, and 3000 against 1000 gives 2.00 instead of 3.
        float factionrewardValue1 = 1;
        float factionrewardValue2 = 1;

        if (faction1.powerTotal >= faction2.powerTotal)
        {
            factionrewardValue1 = 1;
            if (faction2.powerTotal == 0)
            {
                factionrewardValue2 = 1;
            }
            else
            {
                factionrewardValue2 = (float)faction1.powerTotal / (float)faction2.powerTotal;
            }
        }
        else
        {
            factionrewardValue2 = 1;
            if (faction1.powerTotal == 0)
            {
                factionrewardValue1 = 1;
            }
            else
            {
                factionrewardValue1 = (float)faction2.powerTotal / (float)faction1.powerTotal;
            }
        }

        if (factionrewardValue1 > 2)
        {
            factionrewardValue1 = 2;
        }
        if (factionrewardValue2 > 2)
        {
            factionrewardValue2 = 2;
        }
        rewardMultipleLabelA.text = string.Format("{0}: {1:0.00}", TextManager.GetText("fb_reward_multiple"), factionrewardValue1);
        rewardMultipleLabelB.text = string.Format("{0}: {1:0.00}", TextManager.GetText("fb_reward_multiple"), factionrewardValue2);
    }

    /// <summary>
    /// Both values are in milliseconds of server time.
    /// </summary>
    public TimeSpan GetCurrentPhaseLeftTime()
    {
        return TimeSpan.FromMilliseconds(currentPhaseEndTime - GameSystem.GetCurrentServerTimeLong());
    }

    /// <summary>
    /// Sends the purchase only when the dialog was confirmed and the chosen count is above 0, and
    /// plays the confirm sound on confirmation.
    /// </summary>
    public void BuyBuffConfirm(bool speedUp)
    {
        if (speedUp)
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_soldier_confirm);

            if (buyBuffDlg.useCount > 0)
            {
                NetworkManager.FactionBuyBuff(buyBuffDlg.useCount, Player.FactionBattleType, FactionBuyBuffFinish);
            }
        }
    }

    /// <summary>
    /// Sends the player's total fighting power along with the chosen faction. The reply goes to
    /// FactionJoinBattleFinish.
    /// </summary>
    public void JoinBattle(int factionId)
    {
        NetworkManager.FactionJoinBattle(factionId, Player.TotalFightingPower, Player.FactionBattleType, FactionJoinBattleFinish);
    }

    #region 按钮事件

    public void BuyBuffDlgButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        buyBuffDlg.gameObject.SetActive(false);
    }

    /// <summary>
    /// In the common battle, a player who is already in faction 1 gets the buff purchase dialog,
    /// seeded with the current buff. Everyone else gets a yes/no dialog to join faction 1, and the
    /// faction id is stored so JoinBattleConfirmCallback knows which faction to join.
    /// </summary>
    public void JoinAButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (Player.FactionBattleType == FactionBattleType.commonFaction)
        {
            if (fbMyInfo.factionId == FactionID.Faction1)
            {
                buyBuffDlg.Refresh(MyFactionBuff);
                buyBuffDlg.SetConfirmCallback(BuyBuffConfirm);
                buyBuffDlg.Show(true);
            }
            else
            {
                UISystem.ShowDialog(string.Format(TextManager.GetText("fb_join_battle_prompt"),
                    TextManager.GetText(string.Format("fb_faction_1_{0}", currentFBID))), string.Empty, ConfirmStyle.YesNo, XiaoChanStyle.normal,
                    JoinBattleConfirmCallback, null,
                    string.Empty, string.Empty, true);
                confirmJoinBattleId = 1;
            }
        }
        else
        {
            UISystem.ShowDialog(string.Format(TextManager.GetText("fb_join_battle_prompt"),
                TextManager.GetText(string.Format("fb_faction_1_{0}", currentFBID))), string.Empty, ConfirmStyle.YesNo, XiaoChanStyle.normal,
                JoinBattleConfirmCallback, null,
                string.Empty, string.Empty, true);
            confirmJoinBattleId = 1;
        }
    }

    /// <summary>
    /// Same as JoinAButtonOnClick, for faction 2.
    /// </summary>
    public void JoinBButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (Player.FactionBattleType == FactionBattleType.commonFaction)
        {
            if (fbMyInfo.factionId == FactionID.Faction2)
            {
                buyBuffDlg.Refresh(MyFactionBuff);
                buyBuffDlg.SetConfirmCallback(BuyBuffConfirm);
                buyBuffDlg.Show(true);
            }
            else
            {
                UISystem.ShowDialog(string.Format(TextManager.GetText("fb_join_battle_prompt"),
                    TextManager.GetText(string.Format("fb_faction_2_{0}", currentFBID))), string.Empty, ConfirmStyle.YesNo, XiaoChanStyle.normal,
                    JoinBattleConfirmCallback, null,
                    string.Empty, string.Empty, true);
                confirmJoinBattleId = 2;
            }
        }
        else
        {
            UISystem.ShowDialog(string.Format(TextManager.GetText("fb_join_battle_prompt"),
                 TextManager.GetText(string.Format("fb_faction_2_{0}", currentFBID))), string.Empty, ConfirmStyle.YesNo, XiaoChanStyle.normal,
                 JoinBattleConfirmCallback, null,
                 string.Empty, string.Empty, true);
            confirmJoinBattleId = 2;
        }
    }
    /// <summary>
    /// Faction picked by the most recent join click: 1 or 2, and 0 before any click.
    /// </summary>
    int confirmJoinBattleId = 0;
    public void JoinBattleConfirmCallback(bool result)
    {
        if (result)
        {
            JoinBattle(confirmJoinBattleId);
        }
    }

    /// <summary>
    /// Requests the battle summary. When the reply code is OK, it switches to the map page and
    /// redraws the map.
    /// </summary>
    public void EnterMapButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        FactionBattleType factionBattleType = Player.FactionBattleType;
        Action<SimpleJson.JsonObject> callBack = delegate(SimpleJson.JsonObject summaryData) 
        {
            instance.FactionBattleSummaryFinish(summaryData); 
            if (NetworkManager.CODE_OK == Convert.ToInt32(summaryData["code"]))
            {
                instance.RefreshMapInfo();
            }
        };
        NetworkManager.FactionBattleSummary(factionBattleType, callBack);
    }


    /// <summary>
    /// Returns to the join page, hides the battle slider and enters CurrentRoomID again so the join
    /// page shows fresh numbers. The world battle uses the overseas reply handler, which also reads
    /// the registration flag and platform.
    /// </summary>
    public void PageMapButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        ShowPage(FactionBattlePages.joinPage);
        ShowFactionBattleSlider(false);

        if (Player.FactionBattleType == FactionBattleType.commonFaction)
        {
            NetworkManager.FactionEnter(CurrentRoomID, Player.FactionBattleType, delegate(SimpleJson.JsonObject data)
            {
                FactionEnterFinish(data);
                if (NetworkManager.CODE_OK == Convert.ToInt32(data["code"]))
                    FactionBattleOverSeaEnterGetDataFinish();
            });
        }
        else
        {
            NetworkManager.FactionEnter(CurrentRoomID, Player.FactionBattleType, delegate(SimpleJson.JsonObject data)
            {
                FactionBattleOverSeaEnterFinish(data);
                if (NetworkManager.CODE_OK == Convert.ToInt32(data["code"]))
                {
                    FactionBattleOverSeaEnterGetDataFinish();
                }
            });
        }
    }

    // 显示我军队伍
    public void MyTeamButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        teamApplyPage.ShowMyTeam();
        teamApplyPage.ShowMyTrick();
    }

    // 显示申请队伍
    public void TeamApplyButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        teamApplyPage.ShowTeamApply();
    }

    // 显示我的战报
    public void MyPKLogButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        // During the Fight phase a dialog is shown instead of the player's own PK logs.
        if (currentPhase != FactionBattlePhase.Fight)
        {
            teamApplyPage.ShowMyPKLogs();
        }
        else
        {
            UISystem.ShowDialog(TextManager.GetText("fb_no_detail_when_figiting"),
                string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal,
                null, null, string.Empty, string.Empty, true);
        }
    }

    public void PageJoinButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        fctBattleMap.RemoveAllFactionBattleMapCellItems();

        ShowPage(FactionBattlePages.chapterPage);

    }

    /// <summary>
    /// Hides this page, which also sends the leave request, and clears the map cells. The common
    /// battle returns to the army group UI. The world battle returns to the city UI.
    /// </summary>
    public void PageChapterButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false, 0, 1);
        if (Player.FactionBattleType == FactionBattleType.commonFaction)
        {
            UISystem.Instance.armyGroupUI.SetPageVisible(true, 0, 1);
        }
        else
        {
            UISystem.Instance.armyGroupUI.SetPageVisible(false, 0, 0);
            UISystem.Instance.cityUI.SetPageVisible(true, 0, 1);
        }
        fctBattleMap.RemoveAllFactionBattleMapCellItems();
        
    }

    public void ShopButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.factionBattleShopUI.SetPageVisible(true);
    }

    /// <summary>
    /// Rankings are only available in the Operate, Rest and Reward phases. The close handler is
    /// removed and then added, so that opening the page several times attaches it only once.
    /// </summary>
    public void RankButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (currentPhase == FactionBattlePhase.Operate || currentPhase == FactionBattlePhase.Rest || currentPhase == FactionBattlePhase.Reward)
        {
            UISystem.Instance.rankingUI.SetPageVisible(true);
            pageChapterButtons.SetActive(false);
            rankPageBar.SetActive(true);

            RefreshRankRewardGainButton();

            UISystem.Instance.rankingUI.Event_RankPageClose -= RankPageClose;
            UISystem.Instance.rankingUI.Event_RankPageClose += RankPageClose;

            NetworkManager.FactionRankListGet(Player.FactionBattleType, FactionRankListGetFinish);
        }
        else
        {
            UISystem.ShowDialog(TextManager.GetText("fb_no_rank_current_phase"),
                string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal,
                null, null, string.Empty, string.Empty, true);
        }
    }
    #endregion

    #region 服务器返回结果处理

    /// <summary>
    /// Parses a successful common-battle enter reply. fbMyInfo.factionId is set before
    /// CurrentPhase, so the setter's RefreshPhaseInfo sees the new faction. The phase end time and
    /// the faction numbers are assigned after it, so while the setter runs they still hold their
    /// previous values.
    /// </summary>
    public void FactionEnterFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format(
            "FactionEnterFinished --------------- with code:{0} data:{1}", 
            code, data));

        if (NetworkManager.CODE_OK == code)
        {
            currentFBID = Convert.ToInt32(data["factionID"]);
            fbMyInfo.factionId = (FactionID)Convert.ToInt32(data["myFaction"]);

            CurrentPhase = (FactionBattlePhase)(Convert.ToInt32((object)data["phase"]));
            currentPhaseEndTime = Convert.ToInt64(data["tPhaseEnd"]);
            cycle = Convert.ToInt32(data["cycle"]);

            JsonObject factionsData = data["factions"] as JsonObject;
            // Both factions must be present under the keys "1" and "2". A missing key leaves a
            // null object, and reading from it throws.
            JsonObject F1Data = factionsData["1"] as JsonObject;
            faction1.id = (FactionID)Convert.ToInt32((object)F1Data["faction"]);
            faction1.powerTotal = Convert.ToInt64(F1Data["powerTotal"]);
            faction1.playerCount = Convert.ToInt32(F1Data["playerCount"]);
            faction1.buffNow = Convert.ToInt32(F1Data["buffNow"]);
            JsonObject F2Data = factionsData["2"] as JsonObject;
            faction2.id = (FactionID)Convert.ToInt32((object)F2Data["faction"]);
            faction2.powerTotal = Convert.ToInt64(F2Data["powerTotal"]);
            faction2.playerCount = Convert.ToInt32(F2Data["playerCount"]);
            faction2.buffNow = Convert.ToInt32(F2Data["buffNow"]);
        }
    }

    /// <summary>
    /// Does the same as FactionEnterFinish, and also stores the registration flag and the platform
    /// id that the world battle's button logic uses.
    /// </summary>
    public void FactionBattleOverSeaEnterFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format(
            "FactionOverSeaBattleFinish --------------- with code:{0} data:{1}",
            code, data));

        if (NetworkManager.CODE_OK == code)
        {
            currentFBID = Convert.ToInt32(data["factionID"]);
            fbMyInfo.factionId = (FactionID)Convert.ToInt32(data["myFaction"]);

            CurrentPhase = (FactionBattlePhase)(Convert.ToInt32(data["phase"]));
            currentPhaseEndTime = Convert.ToInt64(data["tPhaseEnd"]);
            cycle = Convert.ToInt32(data["cycle"]);

            JsonObject factionsData = data["factions"] as JsonObject;
            JsonObject F1Data = factionsData["1"] as JsonObject;
            faction1.id = (FactionID)Convert.ToInt32(F1Data["faction"]);
            faction1.powerTotal = Convert.ToInt64(F1Data["powerTotal"]);
            faction1.playerCount = Convert.ToInt32(F1Data["playerCount"]);
            faction1.buffNow = Convert.ToInt32(F1Data["buffNow"]);
            JsonObject F2Data = factionsData["2"] as JsonObject;
            faction2.id = (FactionID)Convert.ToInt32(F2Data["faction"]);
            faction2.powerTotal = Convert.ToInt64(F2Data["powerTotal"]);
            faction2.playerCount = Convert.ToInt32(F2Data["playerCount"]);
            faction2.buffNow = Convert.ToInt32(F2Data["buffNow"]);

            fbMyInfo.registered = Convert.ToInt32(data["register"]);
			fbMyInfo.mPlatform = data["pid"].ToString();
        }
    }

    /// <summary>
    /// Runs after a successful enter reply. It looks up the battle config for currentFBID,
    /// refreshes every label and bar, and shows the page: the common battle opens the chapter list
    /// and the world battle opens the join page.
    /// </summary>
    public void FactionBattleOverSeaEnterGetDataFinish()
    {
        CurrentFBData = DataManager.GetFactionBattleData(currentFBID);
        RefreshBaseInfo();
        RefreshPhaseTime();
        RefreshABInfo();

        SetPageVisible(true);
        if (Player.FactionBattleType == FactionBattleType.commonFaction)
        {
            ShowPage(FactionBattlePages.chapterPage);
        }
        else
        {
            ShowPage(FactionBattlePages.joinPage);
        }
    }
    

    /// <summary>
    /// Builds the world-battle room list. Each key in "fbdata" is a room id. Rows are added in the
    /// order the JSON object enumerates them. If no room has enable 1, a "not open" dialog is shown
    /// instead of the page.
    /// </summary>
    public void FactionBattleGetOverSeaDataFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format(
            "FactionGetOverSeaBattleDataFinish --------------- with code:{0} data:{1}",
            code, data));

        if (NetworkManager.CODE_OK == code)
        {
            JsonObject fbdata = data["fbdata"] as JsonObject;

            int maxCount = 0;
            FBMyInfo.mPlatform = data["pid"].ToString();
            Dictionary<int, int> enableList = new Dictionary<int, int>();
            factionRoomDatas.Clear();
            foreach (var d in fbdata)
            {
                factionRoomData = new FactionRoomData();
                JsonObject curFactionData = d.Value as JsonObject;

                factionRoomData.roomID = Convert.ToInt32(d.Key);
                factionRoomData.battleID = Convert.ToInt32(curFactionData["battleID"]);
                factionRoomData.platformID1 = curFactionData["pid1"].ToString();
                factionRoomData.platformID2 = curFactionData["pid2"].ToString();
                factionRoomData.enable = Convert.ToInt32(curFactionData["enable"]);
                factionRoomData.beginTime = curFactionData["beginTime"].ToString();
                factionRoomDatas.Add(factionRoomData);

                if (factionRoomData.enable == 1)
                {
                    // The key is the running room index and is unique, so Add cannot fail here.
                    // Only the count is read afterwards.
                    enableList.Add(maxCount, 1);
                }

                maxCount++;

            }

            if (enableList.Count == 0)
            {
                UISystem.ShowDialog(LocalizationTool.GetText("fb_world_activity_not_open"),
                String.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null,
                String.Empty, String.Empty, true);
            }
            else
            {

                SetPageVisible(true);
                ShowPage(FactionBattlePages.chapterPage);
            }
        }
    }

    /// <summary>
    /// Updates both factions from the join reply. The common battle takes the joined faction from
    /// the request message. The direct (int) cast unboxes, so that value must already be a boxed
    /// int. The world battle reads the faction and registration flag from "uinfo". The buttons and
    /// bars are then refreshed.
    /// </summary>
    public void FactionJoinBattleFinish(JsonObject data, JsonObject msg)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format(
            "FactionJoinBattleFinish --------------- with code:{0} data:{1}",
            code, data));


        if (NetworkManager.CODE_OK == code)
        {
            JsonObject factionsData = data["factions"] as JsonObject;
            JsonObject F1Data = factionsData["1"] as JsonObject;
            faction1.id = (FactionID)Convert.ToInt32(F1Data["faction"]);
            faction1.powerTotal = Convert.ToInt64(F1Data["powerTotal"]);
            faction1.playerCount = Convert.ToInt32(F1Data["playerCount"]);
            faction1.buffNow = Convert.ToInt32(F1Data["buffNow"]);
            JsonObject F2Data = factionsData["2"] as JsonObject;
            faction2.id = (FactionID)Convert.ToInt32(F2Data["faction"]);
            faction2.powerTotal = Convert.ToInt64(F2Data["powerTotal"]);
            faction2.playerCount = Convert.ToInt32(F2Data["playerCount"]);
            faction2.buffNow = Convert.ToInt32(F2Data["buffNow"]);

            if (Player.FactionBattleType == FactionBattleType.commonFaction)
            {
                fbMyInfo.factionId = (FactionID)(int)msg["faction"];
            }
            else
            {
                JsonObject uinfoData = data["uinfo"] as JsonObject;
                fbMyInfo.factionId = (FactionID)Convert.ToInt32(uinfoData["faction"]);
                fbMyInfo.registered = Convert.ToInt32(uinfoData["register"]);
            }

            RefreshPhaseInfo();
            RefreshABInfo();
        }
    }

    /// <summary>
    /// Rebuilds the site dictionary from a successful summary, hides the arrive prompt, and, when
    /// "mine" is present and the troop state is not None, reloads the player's troop. A failed
    /// reply hides the battle slider instead.
    /// </summary>
    public void FactionBattleSummaryFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format(
            "FactionBattleSummaryFinish --------------- with code:{0} data:{1}",
            code, data));

        if (NetworkManager.CODE_OK == code)
        {
            cycle = Convert.ToInt32(data["cycleNow"]);

            Sites.Clear();
            JsonArray sites = data["sites"] as JsonArray;
            foreach (JsonObject jsonData in sites)
            {
                FactionBattleSite site = new FactionBattleSite();
                site.id = Convert.ToInt32(jsonData["id"]);
                site.type = Convert.ToInt32(jsonData["type"]);
                // Server site ids are converted to client ids before they are used as keys. Two
                // sites that convert to the same id make Dictionary.Add throw.
                site.id = FactionBattleMap.SiteIDServerToClient(site.id);
                site.factionId = (FactionID)Convert.ToInt32(jsonData["faction"]);
                site.troopNum1 = Convert.ToInt32(jsonData["troopNum1"]);
                site.troopNum2 = Convert.ToInt32(jsonData["troopNum2"]);
                // Only sites whose "ispk" field equals 1 are marked as in combat. Sites without
                // the field keep the default of a new site.
                if (jsonData.ContainsKey("ispk"))
                {
                    site.isPK = Convert.ToInt32(jsonData["ispk"]) == 1;

                }

                Sites.Add(site.id, site);
            }
            instance.arrivePromptLabel.gameObject.SetActive(false);

            if (data.ContainsKey("mine"))
            {
                JsonObject mineObject = data["mine"] as JsonObject;
                FBMyInfo.troopState = (FactionTroopState)Convert.ToInt32(mineObject["troopState"]);
                if (FBMyInfo.troopState != FactionTroopState.None)
                {
                    if (mineObject.ContainsKey("troopInfo"))
                    {
                        JsonObject myTroopInfoData = mineObject["troopInfo"] as JsonObject;
                        RefreshMyInfo(myTroopInfoData);
                    }
                }
            }

        }
        else
        {
            UISystem.Instance.factionBattleUI.ShowFactionBattleSlider(false);
        }
    }

    /// <summary>
    /// Order matters here. My-info is refreshed before the fight page opens, and the map has to be
    /// shown before its cells, background and slider are refreshed.
    /// </summary>
    public void RefreshMapInfo()
    {
        FBMyInfo.Refresh();
        ShowPage(FactionBattlePages.fightPage);
        FctBattleMap.CoroutineRefresh();
        FctBattleMap.SetCityBG();

        FctBattleMap.RefreshSlider();
    }

    /// <summary>
    /// While the troop is moving, shows a prompt with the arrival hour and the target site's
    /// localised name. The site id is split into its hundreds and its remainder to look up the map
    /// cell: 1207 gives the pair 12 and 7.
    /// </summary>
    public static void ShowMyArrivePrompt()
    {
        if (FBMyInfo.troopState == FactionTroopState.Moving)
        {
            instance.arrivePromptLabel.gameObject.SetActive(true);
            FactionMapCellData data = DataManager.GetFactionMapCellData(FBMyInfo.siteID / 100, FBMyInfo.siteID % 100);
            string nameLocKey = data.NameLocKey;
            instance.arrivePromptLabel.text = string.Format("{0}{1}{2}{3}", FBMyInfo.hourArrive, TextManager.GetText("hour"), TextManager.GetText("arrive"), TextManager.GetText(nameLocKey));
        }
        else
        {
            instance.arrivePromptLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Loads the troop fields and the member list from the server troop info. With justMember set,
    /// only the members are replaced and the team, position and arrival fields keep their values.
    /// The arrive prompt is updated in both cases.
    /// </summary>
    public static void RefreshMyInfo(JsonObject myTroopInfoData, bool justMember = false)
    {
        if (!justMember)
        {
            if (Player.FactionBattleType == FactionBattleType.commonFaction)
            {
                FBMyInfo.teamId = myTroopInfoData["tid"].ToString();

            }
            else
            {
                FBMyInfo.teamId = myTroopInfoData["tid"].ToString();

            }
            FBMyInfo.tIndex = Convert.ToInt64(myTroopInfoData["tIndex"]);
            FBMyInfo.freeJoin = Convert.ToInt32(myTroopInfoData["freeJoin"]) == 1;
            FBMyInfo.cycleArrive = Convert.ToInt32(myTroopInfoData["cycleArrive"]);
            FBMyInfo.siteID = Convert.ToInt32(myTroopInfoData["siteID"]);
            FBMyInfo.fromSiteID = Convert.ToInt32(myTroopInfoData["siteIDFrom"]);
            // Like the summary sites, both site ids are converted from server numbering to client
            // numbering.
            FBMyInfo.siteID = FactionBattleMap.SiteIDServerToClient(FBMyInfo.siteID);
            FBMyInfo.fromSiteID = FactionBattleMap.SiteIDServerToClient(FBMyInfo.fromSiteID);
            if (myTroopInfoData.ContainsKey("hourArrive"))
            {
                FBMyInfo.hourArrive = Convert.ToInt32(myTroopInfoData["hourArrive"]);
            }
        }

            ShowMyArrivePrompt();

        // The list is rebuilt from scratch: first the living "member" entries with alive true,
        // then the "dead" entries with alive false.
        FBMyInfo.members.Clear();
        JsonArray members = myTroopInfoData["member"] as JsonArray;
        foreach (JsonObject jsonData in members)
        {
            FactionBattleTeamMember teamMember = new FactionBattleTeamMember();
            if (Player.FactionBattleType != FactionBattleType.commonFaction)
            {
                teamMember.uid = jsonData["uid"].ToString();

            }
            else
            {
                teamMember.uid = jsonData["uid"].ToString();
            }

            teamMember.serverid = Convert.ToInt32(jsonData["serverid"]);
            teamMember.nick = jsonData["nick"].ToString();
            teamMember.icon = Convert.ToInt32(jsonData["icon"]);
            teamMember.alive = true; 
            teamMember.power = Convert.ToInt32(jsonData["power"]);
            // When a revive count is present, it is also copied to every team row on the apply
            // page with the same uid. Entries without the field get a revive count of 0.
            if (jsonData.ContainsKey("revive"))
            {
                teamMember.revive = Convert.ToInt32(jsonData["revive"]);
                for (int index = 0; index < instance.teamApplyPage.TeamItemList.Count; index++)
                {
                    if (instance.teamApplyPage.TeamItemList[index].uid == teamMember.uid)
                    {
                        instance.teamApplyPage.TeamItemList[index].Revived = Convert.ToInt32(jsonData["revive"]);
                    }
                }
            }
            else
            {
                teamMember.revive = 0;
            }

            FBMyInfo.members.Add(teamMember);
        }
        JsonArray dead = myTroopInfoData["dead"] as JsonArray;
        foreach (JsonObject jsonData in dead)
        {
            FactionBattleTeamMember teamMember = new FactionBattleTeamMember();
            if (Player.FactionBattleType != FactionBattleType.commonFaction)
            {
                teamMember.uid = jsonData["uid"].ToString();

            }
            else
            {
                teamMember.uid = jsonData["uid"].ToString();
            }
            teamMember.nick = jsonData["nick"].ToString();
            teamMember.serverid = Convert.ToInt32(jsonData["serverid"]);
            teamMember.power = Convert.ToInt32(jsonData["power"]);
            teamMember.icon = Convert.ToInt32(jsonData["icon"]);
            teamMember.alive = false;

            if (jsonData.ContainsKey("revive"))
            {
                teamMember.revive = Convert.ToInt32(jsonData["revive"]);
                for (int index = 0; index < instance.teamApplyPage.TeamItemList.Count; index++)
                {
                    if (instance.teamApplyPage.TeamItemList[index].uid == teamMember.uid)
                    {
                        instance.teamApplyPage.TeamItemList[index].Revived = Convert.ToInt32(jsonData["revive"]);
                    }
                }
            }
            else
            {
                teamMember.revive = 0;
            }
            FBMyInfo.members.Add(teamMember);
        }
    }

    /// <summary>
    /// On success, updates the diamond balance and the buff of the player's faction. Any faction id
    /// other than Faction1 updates faction2. The buff labels are then redrawn.
    /// </summary>
    public void FactionBuyBuffFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format(
            "FactionBuyBuffFinish --------------- with code:{0} data:{1}",
            code, data));

        if (NetworkManager.CODE_OK == code)
        {
            Player.YuanBao = Convert.ToInt32(data["leftDiamond"]);
            //刷新buff
            if (fbMyInfo.factionId == FactionID.Faction1)
            {
                faction1.buffNow = Convert.ToInt32(data["buffNow"]);
            }
            else
            {
                faction2.buffNow = Convert.ToInt32(data["buffNow"]);
            }
            RefreshBaseInfo();
        }
    }


    #endregion

    //方法相关

    public static FactionBattleChapterItem AddChapterItem(UIGrid grid)
    {
        FactionBattleChapterItem item = null;
        if (recycledChapterItemQueue.Count > 0)
        {
            item = recycledChapterItemQueue.Dequeue();

            item.transform.parent = grid.transform;
            chapterItemList.Add(item);
        }
        else
        {
            GameObject itemObject =
                NGUITools.AddChild(grid.gameObject, factionBattleChapterItemPrefab);
            item = itemObject.GetComponent<FactionBattleChapterItem>();
            chapterItemList.Add(item);
        }
        return item;
    }

    /// <summary>
    /// Moves every row in use under recycle and into the reuse queue. The rows are deactivated only
    /// if the recycle object hides them.
    /// </summary>
    public static void RemoveAllChapterItems()
    {
        foreach (FactionBattleChapterItem item in chapterItemList)
        {
            recycledChapterItemQueue.Enqueue(item);
            item.transform.parent = instance.recycle;
        }
        chapterItemList.Clear();
    }

    /// <summary>
    /// Same pooling scheme as AddChapterItem, using the shared attack progress pool.
    /// </summary>
    public static AttackCityProgressItem AddPKLogItem(UIGrid grid)
    {
        AttackCityProgressItem item = null;
        if (RecycledPkLogItemQueue.Count > 0)
        {
            item = RecycledPkLogItemQueue.Dequeue();

            item.transform.parent = grid.transform;
            PKLogItemList.Add(item);
        }
        else
        {
            GameObject itemObject =
                NGUITools.AddChild(grid.gameObject, attackCityProgressItemPrefab);
            item = itemObject.GetComponent<AttackCityProgressItem>();
            PKLogItemList.Add(item);
        }
        return item;
    }

    /// <summary>
    /// Returns all attack progress rows to the pool, including rows handed out by
    /// AddFactionBattleListItem, because both methods share PKLogItemList.
    /// </summary>
    public static void RemoveAllPKLogItems()
    {
        foreach (AttackCityProgressItem item in PKLogItemList)
        {
            RecycledPkLogItemQueue.Enqueue(item);
            item.transform.parent = instance.recycle;
        }
        PKLogItemList.Clear();
    }

    /// <summary>
    /// Draws from the same pool and list as AddPKLogItem, so RemoveAllPKLogItems also reclaims
    /// these rows.
    /// </summary>
    public static AttackCityProgressItem AddFactionBattleListItem(UIGrid grid)
    {
        AttackCityProgressItem item = null;
        if (RecycledPkLogItemQueue.Count > 0)
        {
            item = RecycledPkLogItemQueue.Dequeue();

            item.transform.parent = grid.transform;
            PKLogItemList.Add(item);
        }
        else
        {
            GameObject itemObject =
                NGUITools.AddChild(grid.gameObject, attackCityProgressItemPrefab);
            item = itemObject.GetComponent<AttackCityProgressItem>();
            PKLogItemList.Add(item);
        }
        return item;
    }

    /// <summary>
    /// Asks for the rank reward only when the stored flag says it has not been received. The flag
    /// comes from the last rank list reply.
    /// </summary>
    public void ButtonRankRewardOnClick(GameObject obj)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (selfRankData.rewardIsRecv == true)
        {
            UISystem.ShowDialog(TextManager.GetText("ac_has_got_reward"),
                string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal,
                null, null, string.Empty, string.Empty, true);
        }
        else
        {
            NetworkManager.FactionRankRewardGet(Player.FactionBattleType, FactionRankRewardGetFinish);

        }
    }

    /// <summary>
    /// The reward bar is shown only to players who have joined a faction. Once the reward has been
    /// received, the button is set to pressed and the world rank sprite turns grey.
    /// </summary>
    private void RefreshRankRewardGainButton()
    {
        if (FBMyInfo.factionId != FactionID.None)
        {
            rankBarInfo.SetActive(true);
            if (selfRankData.rewardIsRecv)
            {
                rankRewardButtonState.Press = true;
                worldRankButtonSprite.spriteName = "button_common_1_gray";
            }
            else
            {
                rankRewardButtonState.Press = false;
                worldRankButtonSprite.spriteName = "button_common_2";
            }
        }
        else
        {
            rankBarInfo.SetActive(false);
        }
    }

    /// <summary>
    /// Fills the ranking UI's shared list and self entry, then refreshes it. In the world battle a
    /// team id such as "3_42" keeps only the part after the underscore, 42. Ids without an
    /// underscore are parsed whole.
    /// </summary>
    void FactionRankListGetFinish(SimpleJson.JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format(
            "FactionRankListGetFinish --------------- with code:{0} data:{1}",
            code, data));

        if (NetworkManager.CODE_OK == code)
        {
            pageJoinButtons.SetActive(false);
            List<ACRankingData> acRankingList = UISystem.Instance.rankingUI.AcRankingList;
            acRankingList.Clear();
            JsonArray list = data["list"] as JsonArray;
            foreach (JsonObject jsonData in list)
            {
                ACRankingData acRankingData = new ACRankingData();
                acRankingData.nkill = Convert.ToInt32(jsonData["nkill"]);
                acRankingData.playerName = string.Format("{0}{1}",
                                                         jsonData["name"].ToString(), TextManager.GetText("fb_team"));
                acRankingData.playerIcon = Convert.ToInt32(jsonData["icon"]);
                if (Player.FactionBattleType == FactionBattleType.commonFaction)
                {
                    acRankingData.teamid = Convert.ToInt32(jsonData["tid"]);
                }
                else
                {
                    if (jsonData["tid"].ToString().Contains("_"))
                    {
                        acRankingData.teamid = Convert.ToInt32(jsonData["tid"].ToString().Split('_')[1]);
                    }
                    else
                    {
                        acRankingData.teamid = Convert.ToInt32(jsonData["tid"]);
                    }
                }

                acRankingData.ranking = Convert.ToInt32(jsonData["rank"]);
                acRankingList.Add(acRankingData);
            }
            ACRankingData koRankingData = UISystem.Instance.rankingUI.KoRankingData;
            JsonObject jSelfData = data["self"] as JsonObject;
            if (Player.FactionBattleType == FactionBattleType.commonFaction)
            {
                koRankingData.koUid = Convert.ToInt32(jSelfData["tid"]);
            }
            else
            {
                if (jSelfData["tid"].ToString().Contains("_"))
                {
                    koRankingData.koUid = Convert.ToInt32(jSelfData["tid"].ToString().Split('_')[1]);
                }
                else
                {
                    koRankingData.koUid = Convert.ToInt32(jSelfData["tid"]);
                }
            }
            koRankingData.playerName = string.Format("{0}{1}",
                                                 jSelfData["name"].ToString(), TextManager.GetText("fb_team"));
            koRankingData.ranking = Convert.ToInt32(jSelfData["rank"]);
            koRankingData.nkill = Convert.ToInt32(jSelfData["nkill"]);
            koRankingData.playerIcon = Convert.ToInt32(jSelfData["icon"]);
            // The self rank and the received flag are kept here as well, for the reward button.
            this.selfRankData.rank = Convert.ToInt32(jSelfData["rank"]);
            this.selfRankData.rewardIsRecv = Convert.ToInt32(jSelfData["rwRecv"]) == 1;
            RefreshRankRewardGainButton();
            UISystem.Instance.rankingUI.RefreshForACRankingData();
        }
    }

    /// <summary>
    /// Restores the button bar that the rank page replaced: the chapter buttons in the common
    /// battle and the join buttons in the world battle.
    /// </summary>
    public void RankPageClose()
    {
        if (Player.FactionBattleType == FactionBattleType.commonFaction)
        {
            pageChapterButtons.SetActive(true);
            rankPageBar.SetActive(false);
        }
        else
        {
            pageJoinButtons.SetActive(true);
            rankPageBar.SetActive(false);
        }

    }

    /// <summary>
    /// Returns Reward1Count of the first entry with RankingType 1 whose range from RankFrom to
    /// RankTo includes the rank. For example, rank 5 matches an entry covering 4 to 10. It returns
    /// 0 when no entry covers the rank.
    /// </summary>
    private int GetACRankReward(int rank)
    {
        int acRankReward = 0;
        foreach (AttackCityRewardData acRankData in DataManager.GetAttackCityRewardDatas().list)
        {
            if (acRankData.RankingType == 1 &&
                (rank >= acRankData.RankFrom && rank <= acRankData.RankTo))
            {
                acRankReward = acRankData.Reward1Count;
                break;
            }
        }
        return acRankReward;
    }

    /// <summary>
    /// Scans the list from the end, so it returns Reward1Count of the last RankingType 2 entry, or
    /// 0 if there is none.
    /// </summary>
    private int GetACRankKoReward()
    {
        int acRankReward = 0;
        for (int index = DataManager.GetAttackCityRewardDatas().list.Count - 1; index >= 0; index--)
        {
            if (DataManager.GetAttackCityRewardDatas().list[index].RankingType == 2)
            {
                acRankReward = DataManager.GetAttackCityRewardDatas().list[index].Reward1Count;
                break;
            }
        }
        return acRankReward;
    }


    /// <summary>
    /// On success, shows the received items, marks the reward as received and greys the button.
    /// </summary>
    public void FactionRankRewardGetFinish(SimpleJson.JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format(
            "AcRankDataFinish --------------- with code:{0} data:{1}",
            code, data));

        if (NetworkManager.CODE_OK == code)
        {
            JsonObject reward = data["reward"] as JsonObject;
            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"),
                        ItemHelper.ReceiveItems(reward, false, false), false, string.Empty);
            selfRankData.rewardIsRecv = true;
            RefreshRankRewardGainButton();
        }
    }

    public void ChapterListHelpOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_faction_battle_chapter_List"), LocalizationTool.GetText("help_title_faction_battle_chapter_List"));
    }

    public void JoinHelpOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_faction_battle_join"), LocalizationTool.GetText("help_title_faction_battle_join"));
    }

    public void MapHelpOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_faction_battle_map"), LocalizationTool.GetText("help_title_faction_battle_map"));
    }

    /// <summary>
    /// Closes the map's ship info panel only when it is active in the hierarchy.
    /// </summary>
    public void ButtonCloseVictualerPanelOnClick()
    {
        if (FctBattleMap.shipInfoObject.activeInHierarchy == true)
            FctBattleMap.shipInfoObject.SetActive(false);
    }


    public void ButtonShowShipTipDesc()
    {
        UISystem.ShowHelpTipDialog(LocalizationTool.GetText("fb_victualer_help_desc"), LocalizationTool.GetText("fb_victualer_help_title"));
    }


    public void ShowMyInfo(bool isShow)
    {
        if (isShow == true)
        {
            myInfoItem.SetActive(true);
        }
        else
        {
            myInfoItem.SetActive(false);
        }
    }

    /// <summary>
    /// On the first entry with a target transform, the marker is placed at the centre of that
    /// transform. Otherwise it goes under the my-info object: at the cell of the last site when the
    /// site has not changed, or at the world position pos when it has. In every case the marker is
    /// shown and its facing is updated.
    /// </summary>
    public void RefreshHorsePosition(Vector3 pos, bool isFirstTimeEnter = false, Transform t = null)
    {
        ShowMyInfo(true);
        if (isFirstTimeEnter == true && t != null)
        {
            myInfoItem.transform.parent = t;
            myInfoItem.transform.localPosition = Vector3.zero;
        }
        else
        {
            if (FBMyInfo.lastSitePosX == FBMyInfo.sitePosX && FBMyInfo.lastSitePosY == FBMyInfo.sitePosY)
            {
                myInfoItem.transform.parent = FBMyInfo.transform;
                myInfoItem.transform.localPosition = FctBattleMap.GetMapCellPosition(FBMyInfo.lastSitePosX, FBMyInfo.lastSitePosY, true);
            }
            else
            {
                myInfoItem.transform.parent = FBMyInfo.transform;
                myInfoItem.transform.position = pos;
                
            }
        }
        SetMyInfoItemRotation();
    }

    /// <summary>
    /// The sprite faces the other way only when sitePosY is greater than lastSitePosY. Any other
    /// move, including no move, resets it to unflipped.
    /// </summary>
    public void SetMyInfoItemRotation()
    {
        if (FBMyInfo.sitePosY > FBMyInfo.lastSitePosY)
        {
            myInfoItemSprite.flip = UIBasicSprite.Flip.Horizontally;
        }
        else
        {
            myInfoItemSprite.flip = UIBasicSprite.Flip.Nothing;
        }


    }
    // 军团轮数
    public int GetCurrentCycle()
    {
        return cycle;
    }

    public void ShowTroopDeadSprite(bool isDead)
    {
        if (isDead)
        {
            btnMyTroopDeadSprite.gameObject.SetActive(true);
        }
        else
        {
            btnMyTroopDeadSprite.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Goes through UISystem's registered screen rather than this object. Start makes both the same
    /// object.
    /// </summary>
    public void ShowFactionBattleSlider(bool isShow)
    {
        UISystem.Instance.factionBattleUI.factionBattleSlider.gameObject.SetActive(isShow);
    }

    public void ButtonWorldChatOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.worldChatUI.SetPageVisible(true);
    }
    /// <summary>
    /// Moves the pointer along x in proportion to the battle slider: a value of 0.5 places it at
    /// 253, and a value of 1 places it at 506.
    /// </summary>
    public void RefreshPointer()
    {
        Vector3 v3 = pointer.transform.localPosition;
        v3.x = 506 * this.factionBattleSlider.value;
        pointer.transform.localPosition = v3;
    }

}
