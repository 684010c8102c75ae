/*
 * Runs the detail panel for one site on the faction battle map: a details tab with building levels
 * and resource donations, a battle-log tab, and two paged troop-list tabs, one per faction. Show
 * sets the static CurrentSiteId and picks a starting tab. SwitchTab then clears both lists,
 * toggles the panels and sends one NetworkManager request, whose callback parses the JSON reply
 * and fills the view. Troop rows come from a small pool kept in teamItemList and
 * recycledTroopItemQueue, while log rows use FactionBattleUI's shared pool. A donation runs
 * through ButtonWallOnClick or ButtonTowerOnClick, then a donate button, then
 * FactionSiteDonateResFinish, with buildingLevelData, canDonate and donateResNums carrying state
 * between those calls.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJson;
using SLGSanGuo.DataClass;

/// <summary>
/// Tab identifiers for the panel. None is not a real tab: Show assigns it to currentTab so that the
/// SwitchTab call after it never hits the same-tab early return.
/// </summary>
public enum FBSiteDetailTab
{
    None,
    Details,
    PKLog,
    FactionTroop1,
    FactionTroop2,
    Max
};

/// <summary>
/// MonoBehaviour behind the site detail panel. Init must run before Show, because Init loads the
/// troop row prefab that AddFactionBattleItem instantiates. The public ...OnClick methods are the
/// handlers for the panel's buttons.
/// </summary>
public class FactionBattleSiteDetailPage : MonoBehaviour
{
    public GameObject detailsFG;

    public GameObject tabPKLog;

    public GameObject tabFaction1;
    public GameObject tabFaction2;
    public GameObject switcher;

    public UIScrollView sitePKLogAndTeamListScrollView;
    public UIGrid troopList;
    public UIGrid pkLogList;
    public Transform recycle;

    public GameObject createTeamDlg;
    public UILabel createTeamDlgContentLabel;

    public GameObject buttonCreate;
    public GameObject dlgFreeJoinChecker;
    public UILabel tabFaction1Label;
    public UILabel tabFaction2Label;

    public UILabel countLabel;
    public GameObject hasPKLogPrompt;

    /// <summary>
    /// Teams on the troop page last received. It is static so the static ParseTeamListData can
    /// append to it. Callers must clear it first, as FactionSiteTeamsFinish does, or pages pile up.
    /// </summary>
    [HideInInspector]
    public static List<FactionBattleTeam> fbTeams = new List<FactionBattleTeam>();

    [HeaderAttribute("Tab_Details")]
    public GameObject detail;
    public GameObject donateDetail;
    public GameObject donateLog;
    public UISlider slider1;
    public UISlider slider2;
    public UISlider slider3;
    public UILabel[] sliderLeftREsourceLabels;
    public UILabel[] donateLabels;
    public UILabel wallLevelLabel;
    public UILabel towerLevelLabel;
    public UILabel siteDescriptionLabel;
    public UILabel donateDetailTitleLabel;
    public UILabel donateLogLabel;
    public ResourceItem[] requiredResourceItems;

    /// <summary>
    /// Per-click cap on a single donation. A requirement at or below it is paid in one click, and a
    /// larger one is sent in chunks of exactly this amount. RefreshDonateButtonLabel also compares
    /// against it to choose the button text.
    /// </summary>
    private int donateBoundary = 10000;
    /// <summary>
    /// Building id the donate panel targets. The wall and tower buttons set it, but
    /// FactionSiteBuildingDataFinish also overwrites it with the last building in its reply.
    /// </summary>
    private int currentBuildingID;
    private int towerBuildingLevel = 0;
    private int wallBuildingLevel = 0;
    /// <summary>
    /// Level whose BuildingLevelData drives the donate panel. It is copied from the wall or tower
    /// level when a donate panel opens, and updated when a donation response reports the target
    /// building's level.
    /// </summary>
    private int currentBuildingLevel;
    /// <summary>
    /// Server progress figure for each of the three donate slots. Donate clicks subtract it from
    /// the slot's required count to get the amount still open.
    /// </summary>
    private int[] canDonate = new int[3];
    /// <summary>
    /// Amount sent in the pending donate request for each slot. RefreshSliderLeftResourceLabel
    /// deducts it from the local resource count, and a successful FactionSiteDonateResFinish then
    /// zeroes it.
    /// </summary>
    private int[] donateResNums = new int[3];
    /// <summary>
    /// Stays 0 until GetDonateResourcesIDs has filled resourceIDs, then becomes 1. Nothing here
    /// sets it back, so the list is built once per component.
    /// </summary>
    private int needGetResIDs = 0;
    /// <summary>
    /// Requirements row for currentBuildingID at the level shown. It is null until a
    /// donate-progress or donate response sets it, and every donate button and slider refresh reads
    /// it.
    /// </summary>
    private BuildingLevelData buildingLevelData;
    /// <summary>
    /// Resource objects whose counts the donate log prints, in this order.
    /// </summary>
    private System.Collections.ArrayList resourceIDs = new System.Collections.ArrayList();

    // End Tab_Details

    private GameObject factionBattleTeamItemPrefab;

    private static int currentSiteId;
    /// <summary>
    /// Site ids pack row and column as row * 100 + column, as the /100 and %100 splits elsewhere
    /// show. Setting the id registers the site with FactionBattlePKLog and caches that site's log
    /// list, which FactionSitePKLogListFinish then refills.
    /// </summary>
    public static int CurrentSiteId
    {
        get { return currentSiteId; }
        set
        {
            currentSiteId = value;
            FactionBattlePKLog.AddNewSite(CurrentSiteId);
            currentSitePKLogDatas = FactionBattlePKLog.PKLogDatas(CurrentSiteId);
        }
    }

    /// <summary>
    /// Tab on screen; SwitchTab ignores a request for this same value.
    /// </summary>
    FBSiteDetailTab currentTab = FBSiteDetailTab.None;
    /// <summary>
    /// Log entries of the page on screen for CurrentSiteId, taken from FactionBattlePKLog when the
    /// site id is set.
    /// </summary>
    private static List<FactionPKLogData> currentSitePKLogDatas;
    /// <summary>
    /// pkLogSize and teamItemSize hold the server's total entry counts, and the two index fields
    /// hold zero-based page numbers. Show resets the page numbers but SwitchTab does not, so
    /// returning to a tab reopens the page last viewed.
    /// </summary>
    private int pkLogSize;
    private int currentPKLogIndex;
    private int teamItemSize;
    private int currentTeamIndex;
    /// <summary>
    /// Faction of the troop tab on screen, or None while the log tab is open.
    /// DownloadAndRefreshSiteTeams sends nothing while it is None.
    /// </summary>
    public static FactionID currentTeamFaction;

    /// <summary>
    /// Page sizes start at 10, but each list reply replaces them with the server's pageSize before
    /// the page count is computed.
    /// </summary>
    private int pkLogCntPerPage = 10;
    private int teamItemCntPerPage = 10;

    /// <summary>
    /// Troop rows on screen and parked rows ready for reuse. After each add or remove call, an item
    /// sits in exactly one of the two.
    /// </summary>
    private List<FactionBattleTeamItem> teamItemList = new List<FactionBattleTeamItem>(10);
    private Queue<FactionBattleTeamItem> recycledTroopItemQueue = new Queue<FactionBattleTeamItem>(10);

    void Start()
    {

    }

    /// <summary>
    /// Loads the row prefab on the first call only, closes the create dialog, makes the free-join
    /// checkbox checked by default and hides the panel until Show.
    /// </summary>
    public void Init()
    {
        if (factionBattleTeamItemPrefab == null)
        {
            factionBattleTeamItemPrefab = Resources.Load("Prefab/FactionBattleTeamItem") as GameObject;
        }
        createTeamDlg.SetActive(false);
        dlgFreeJoinChecker.SetActive(true);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens the panel for siteId. It parks the troop rows from the last visit and switches the
    /// static site id, which also reloads the cached log list. It labels the faction tabs and
    /// resets both page indexes before choosing a starting tab: the details tab in the Join phase,
    /// otherwise the player's own faction tab.
    /// </summary>
    public void Show(int siteId)
    {
        // Fills resourceIDs for the donate log; after the first call this does nothing.
        GetDonateResourcesIDs();

        RemoveAllFactionBattleTeamItems();

        CurrentSiteId = siteId;
        // Tab captions come from text keys built from the current chapter id.
        tabFaction1Label.text = TextManager.GetText(string.Format("fb_faction_1_{0}", FactionBattleUI.CurrentChapterID));
        tabFaction2Label.text = TextManager.GetText(string.Format("fb_faction_2_{0}", FactionBattleUI.CurrentChapterID));
        gameObject.SetActive(true);
        currentTeamIndex = 0;
        currentPKLogIndex = 0;
        // Shows 0/0 until a list reply brings real totals.
        countLabel.text = string.Format("{0}/{1}", 0, 0);
        // The PK-log prompt shows when the site's isPK flag is set.
        hasPKLogPrompt.SetActive(FactionBattleUI.instance.Sites[CurrentSiteId].isPK);
        currentTab = FBSiteDetailTab.None;
        if (FactionBattleUI.CurrentPhase != FactionBattlePhase.Join)
        {
            // A Faction1 player starts on the first troop tab; any other faction value opens the
            // second.
            if (FactionBattleUI.FBMyInfo.factionId == FactionID.Faction1)
            {
                SwitchTab(FBSiteDetailTab.FactionTroop1);
            }
            else
            {
                SwitchTab(FBSiteDetailTab.FactionTroop2);
            }
        }
        else
        {
            SwitchTab(FBSiteDetailTab.Details);
        }
    }

    /// <summary>
    /// Reads the wall and tower requirement rows at currentBuildingLevel, which is 0 on the first
    /// Show and otherwise the level the last donate panel used. It collects their consumed
    /// resources into resourceIDs once, guarded by needGetResIDs.
    /// </summary>
    void GetDonateResourcesIDs()
    {
        BuildingLevelData wBLD = DataManager.GetBuildingLevelDatas((int)BuildingId.FactionBattleWall).dict[currentBuildingLevel];
        BuildingLevelData tBLD = DataManager.GetBuildingLevelDatas((int)BuildingId.FactionBattleTower).dict[currentBuildingLevel];

        if (needGetResIDs == 0)
        {
            // The loop index runs across the wall list first and the tower list after it;
            // tempCycle below maps an index past the wall list back into the tower list.
            for (int i = 0; i < tBLD.ConsumeResourceList.Count + wBLD.ConsumeResourceList.Count; i++)
            {
                if (i < wBLD.ConsumeResourceList.Count)
                {
                    if (!resourceIDs.Contains(GameSystem.Resources[(ResourceId)wBLD.ConsumeResourceList[i].d1].Id))
                        resourceIDs.Add(GameSystem.Resources[(ResourceId)wBLD.ConsumeResourceList[i].d1]);
                }
                else if (i >= tBLD.ConsumeResourceList.Count)
                {
                    int tempCycle = i - wBLD.ConsumeResourceList.Count;
                    if (!resourceIDs.Contains(GameSystem.Resources[(ResourceId)tBLD.ConsumeResourceList[tempCycle].d1]))
                        resourceIDs.Add(GameSystem.Resources[(ResourceId)tBLD.ConsumeResourceList[tempCycle].d1]);
                }
            }
            needGetResIDs = 1;
        };
    }

    /// <summary>
    /// The create button shows only in the Join phase, and only to a player who has no troop or is
    /// in their own. Every other troop state, and every other phase, hides it.
    /// </summary>
    void ShowButtonCreate()
    {
        if (FactionBattleUI.CurrentPhase == FactionBattlePhase.Join)
        {
            if ((FactionBattleUI.FBMyInfo.troopState == FactionTroopState.NoJoinTroop) ||
                (FactionBattleUI.FBMyInfo.troopState == FactionTroopState.InMyTroop))
            {
                buttonCreate.SetActive(true);
            }
            else
            {
                buttonCreate.SetActive(false);
            }
        }
        else
        {
            buttonCreate.SetActive(false);
        }
    }

    /// <summary>
    /// Changes the tab, then fires the request for the new tab's data, so the lists stay empty
    /// until that callback arrives. Both lists, the create button and the donate panel are cleared
    /// first, so nothing from the previous tab survives the switch.
    /// </summary>
    public void SwitchTab(FBSiteDetailTab tab)
    {
        if (tab == currentTab)
        {
            return;
        }

        currentTab = tab;

        FactionBattleUI.RemoveAllPKLogItems();
        RemoveAllFactionBattleTeamItems();

        // ShowButtonCreate turns the button back on for the details tab when the phase and troop
        // state allow.
        buttonCreate.SetActive(false);
        donateDetail.SetActive(false);

        switch (tab)
        {
            case FBSiteDetailTab.Details:
                detail.SetActive(true);
                detailsFG.SetActive(true);
                tabPKLog.SetActive(false);
                tabFaction1.SetActive(false);
                tabFaction2.SetActive(false);
                switcher.SetActive(false);
                ShowButtonCreate();
                // Splits the packed site id: 1203 gives row 12 and column 3, the key pair for the
                // map cell data.
                FactionMapCellData factionMapCellData = DataManager.GetFactionMapCellData(CurrentSiteId / 100, CurrentSiteId % 100);
                siteDescriptionLabel.text = TextManager.GetText(string.Format("fb_description_{0}", factionMapCellData.NameLocKey));
                // The reply lands in FactionSiteBuildingDataFinish, which sets the wall and tower
                // levels that the donate buttons read.
                NetworkManager.FactionBattleGetSiteBuildingData(CurrentSiteId, Player.FactionBattleType, FactionSiteBuildingDataFinish);
                break;
            case FBSiteDetailTab.PKLog:
                detail.SetActive(false);
                detailsFG.SetActive(false);
                tabPKLog.SetActive(true);
                tabFaction1.SetActive(false);
                tabFaction2.SetActive(false);
                switcher.SetActive(true);
                // Clearing the faction keeps DownloadAndRefreshSiteTeams from requesting troops
                // while the log tab is open.
                currentTeamFaction = FactionID.None;
                // The reply lands in FactionSitePKLogListFinish.
                NetworkManager.FactionSitePkLogList(CurrentSiteId, currentPKLogIndex, Player.FactionBattleType, FactionSitePKLogListFinish);
                break;
            case FBSiteDetailTab.FactionTroop1:
                detail.SetActive(false);
                detailsFG.SetActive(false);
                tabPKLog.SetActive(false);
                tabFaction1.SetActive(true);
                tabFaction2.SetActive(false);
                switcher.SetActive(true);
                currentTeamFaction = FactionID.Faction1;
                DownloadAndRefreshSiteTeams();
                break;
            case FBSiteDetailTab.FactionTroop2:
                detail.SetActive(false);
                detailsFG.SetActive(false);
                tabPKLog.SetActive(false);
                tabFaction1.SetActive(false);
                tabFaction2.SetActive(true);
                switcher.SetActive(true);
                currentTeamFaction = FactionID.Faction2;
                DownloadAndRefreshSiteTeams();
                break;
        }
    }

    #region 阵容List的建立、清空
    /// <summary>
    /// Rebuilds every troop row from fbTeams, parking the old rows first so that pooled items are
    /// reused before any new prefab is instantiated.
    /// </summary>
    public void RefreshTeamItemList()
    {
        RemoveAllFactionBattleTeamItems();

        int itemNum = 0;
        foreach (FactionBattleTeam teamData in fbTeams)
        {
            FactionBattleTeamItem troopItem = AddFactionBattleItem();
            // 添加数据，实现显示
            troopItem.TeamData = teamData;
            itemNum++;
        }
        // Grid layout and scroll offset are reset after all rows exist, so the new page starts at
        // the top with its rows laid out.
        troopList.Reposition();
        sitePKLogAndTeamListScrollView.ResetPosition();
    }

    /// <summary>
    /// Callback for a log page request. On success it replaces the cached entries with this page,
    /// recomputes the page label and rebuilds the rows. On any other code only the label is reset
    /// to 0/0, and rows already shown stay as they are.
    /// </summary>
    public void FactionSitePKLogListFinish(JsonObject data)
    {
        int result = Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("FactionSitePKLogListFinish --------------- with code:{0} data:{1}", result, data));

        countLabel.text = string.Format("{0}/{1}", 0, 0);

        if (NetworkManager.CODE_OK == result)
        {
            currentSitePKLogDatas.Clear();

            // Example: logSize 25 with pageSize 10; if ComputePageCount gives 3, page index 0
            // shows 1/3.
            pkLogCntPerPage = Convert.ToInt32(data["pageSize"]);
            pkLogSize = Convert.ToInt32(data["logSize"]);
            int totalPage;
            if (pkLogSize > 0)
            {
                totalPage = CommonTools.ComputePageCount(pkLogSize, pkLogCntPerPage);
                countLabel.text = string.Format("{0}/{1}", currentPKLogIndex + 1, totalPage);
            }
            else
            {
                countLabel.text = string.Format("{0}/{1}", 0, 0);
            }

            JsonArray pkLogListData = data["logList"] as JsonArray;

            foreach (JsonObject teamJsonData in pkLogListData)
            {
                FactionPKLogData teamData = new FactionPKLogData();
                teamData.logID = Convert.ToInt32(teamJsonData["logID"]);

                teamData.serverid1 = Convert.ToInt32(teamJsonData["serverid1"]);
                teamData.serverid2 = Convert.ToInt32(teamJsonData["serverid2"]);

                teamData.nick1 = teamJsonData["nick1"].ToString();
                teamData.nick2 = teamJsonData["nick2"].ToString();

                teamData.winner = Convert.ToInt32(teamJsonData["winner"]);

                // atkSide is optional; when the key is absent, the field keeps the value a new
                // FactionPKLogData starts with.
                if (teamJsonData.ContainsKey("atkSide"))
                {
                    teamData.atkSide = Convert.ToInt32(teamJsonData["atkSide"]);
                }

                currentSitePKLogDatas.Add(teamData);
            }
            RefreshSitePKLogList();
        }
    }

    /// <summary>
    /// Callback for a troop page request. It has the same shape as the log callback, but the teams
    /// go into the static fbTeams through ParseTeamListData.
    /// </summary>
    public void FactionSiteTeamsFinish(JsonObject data)
    {
        int result = Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("FactionSiteTeamsFinish --------------- with code:{0} data:{1}", result, data));

        countLabel.text = string.Format("{0}/{1}", 0, 0);

        if (NetworkManager.CODE_OK == result)
        {
            // Must come before ParseTeamListData, which only appends.
            fbTeams.Clear();
            teamItemCntPerPage = Convert.ToInt32(data["pageSize"]);
            teamItemSize = Convert.ToInt32(data["teamSize"]);
            int totalPage;
            if (teamItemSize > 0)
            {
                totalPage = CommonTools.ComputePageCount(teamItemSize, teamItemCntPerPage);
                countLabel.text = string.Format("{0}/{1}", currentTeamIndex + 1, totalPage);
            }
            else
            {
                countLabel.text = string.Format("{0}/{1}", 0, 0);
            }

            JsonArray teamListData = data["teamList"] as JsonArray;

            ParseTeamListData(teamListData);

            RefreshTeamItemList();
        }
    }

    /// <summary>
    /// Turns a teamList array into FactionBattleTeam objects appended to fbTeams. Each team lists
    /// its living members first, then its dead ones with alive set to false and no uid. The team is
    /// named after whichever member comes first.
    /// </summary>
    public static void ParseTeamListData(JsonArray teamListData)
    {
        foreach (JsonObject teamJsonData in teamListData)
        {
            // A team without a freeJoin key counts as free to join; when the key is present, only
            // the value 1 means free.
            bool freeJoin = true;
            if (teamJsonData.ContainsKey("freeJoin"))
            {
                freeJoin = Convert.ToInt32(teamJsonData["freeJoin"]) == 1;
            }

            // hourArrive stays -1 unless siteIDFrom is positive; only then is the server's arrival
            // hour read.
            int hourArrive = -1;
            if (Convert.ToInt32(teamJsonData["siteIDFrom"]) > 0)
            {
                hourArrive = Convert.ToInt32(teamJsonData["hourArrive"]);
            }

            string teamId;
            if (Player.FactionBattleType == FactionBattleType.Normal)
            {
                teamId = teamJsonData["tid"].ToString();
            }
            else
            {
                teamId = teamJsonData["tid"].ToString();
            }

            FactionBattleTeam teamData = new FactionBattleTeam(teamId, hourArrive, freeJoin);
            fbTeams.Add(teamData);

            JsonArray membersData = teamJsonData["member"] as JsonArray;
            foreach (JsonObject memberJsonData in membersData)
            {
                FactionBattleTeamMember memberData = new FactionBattleTeamMember();
                if (Player.FactionBattleType == FactionBattleType.Normal)
                {
                    memberData.uid = memberJsonData["uid"].ToString();
                }
                else
                {
                    memberData.uid = memberJsonData["uid"].ToString();
                }

                memberData.nick = memberJsonData["nick"].ToString();
                memberData.serverid = Convert.ToInt32(memberJsonData["serverid"]);
                memberData.power = Convert.ToInt32(memberJsonData["power"]);
                memberData.icon = Convert.ToInt32(memberJsonData["icon"]);
                memberData.alive = true;

                teamData.members.Add(memberData);
            }

            JsonArray deadData = teamJsonData["dead"] as JsonArray;
            foreach (JsonObject deadJsonData in deadData)
            {
                FactionBattleTeamMember memberData = new FactionBattleTeamMember();
                memberData.nick = deadJsonData["nick"].ToString();
                memberData.serverid = Convert.ToInt32(deadJsonData["serverid"]);
                memberData.power = Convert.ToInt32(deadJsonData["power"]);
                memberData.icon = Convert.ToInt32(deadJsonData["icon"]);
                memberData.alive = false;

                teamData.members.Add(memberData);
            }

            // A team with no members keeps the name the FactionBattleTeam constructor gave it.
            if (teamData.members.Count > 0)
            {
                teamData.teamName = teamData.members[0].nick;
            }
        }
    }

    /// <summary>
    /// Callback for team creation. On success it stores the returned team info, marks the player as
    /// at this site, records the site as the last one and takes the diamond balance from the reply.
    /// It then reloads the troop list, moves to the player's faction tab and hides the create
    /// button.
    /// </summary>
    public void FactionTeamCreateFinish(JsonObject data)
    {
        int result = Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("FactionTeamCreateFinish --------------- with code:{0} data:{1}", result, data));

        if (NetworkManager.CODE_OK == result)
        {
            JsonObject teamInfo = data["teamInfo"] as JsonObject;
            FactionBattleUI.RefreshMyInfo(teamInfo, false);

            FactionBattleUI.FBMyInfo.troopState = FactionTroopState.AtSite;
            SetLastSiteRowColumn();

            // The server's leftDiamond replaces the local balance, rather than the price being
            // subtracted here.
            Player.YuanBao = Convert.ToInt32(data["leftDiamond"]);

            // Needed when the player is already on their faction's tab: SwitchTab then returns
            // early and would not reload the list.
            DownloadAndRefreshSiteTeams();

            if (FactionBattleUI.FBMyInfo.factionId == FactionID.Faction1)
            {
                SwitchTab(FBSiteDetailTab.FactionTroop1);
            }
            else
            {
                SwitchTab(FBSiteDetailTab.FactionTroop2);
            }

            buttonCreate.SetActive(false);

            // Fetches the battle summary so FactionBattleUI can update its state, then redraws the
            // map.
            NetworkManager.FactionBattleSummary(Player.FactionBattleType, delegate(JsonObject summaryData)
            {
                FactionBattleUI.instance.FactionBattleSummaryFinish(summaryData);
                if (NetworkManager.CODE_OK == Convert.ToInt32(data["code"]))
                {
                    FactionBattleUI.instance.RefreshMapInfo();
                }
            });
        }
        // The dialog closes whatever code came back.
        createTeamDlg.SetActive(false);
    }
    #endregion

    #region 省事方法
    /// <summary>
    /// Requests the current page for the troop tab's faction; the reply lands in
    /// FactionSiteTeamsFinish.
    /// </summary>
    public void DownloadAndRefreshSiteTeams()
    {
        if (currentTeamFaction != FactionID.None)
        {
            NetworkManager.FactionSiteTeams(CurrentSiteId, (int)currentTeamFaction, currentTeamIndex, Player.FactionBattleType, FactionSiteTeamsFinish);
        }
    }

    /// <summary>
    /// Returns a row attached to the troop grid. It reuses a parked row when the queue has any,
    /// otherwise instantiates the prefab loaded in Init. It records the row in teamItemList so the
    /// next RemoveAllFactionBattleTeamItems can park it.
    /// </summary>
    public FactionBattleTeamItem AddFactionBattleItem()
    {
        FactionBattleTeamItem item;
        if (recycledTroopItemQueue.Count > 0)
        {
            item = recycledTroopItemQueue.Dequeue();
            item.transform.parent = troopList.transform;
        }
        else
        {
            GameObject itembj = NGUITools.AddChild(troopList.gameObject, factionBattleTeamItemPrefab);
            item = itembj.GetComponent<FactionBattleTeamItem>();
        }

        teamItemList.Add(item);
        return item;
    }

    /// <summary>
    /// Parks every row on screen under the recycle transform and queues it for reuse. Nothing here
    /// destroys rows, so the pool grows only to the largest page shown.
    /// </summary>
    public void RemoveAllFactionBattleTeamItems()
    {
        foreach (FactionBattleTeamItem item in teamItemList)
        {
            recycledTroopItemQueue.Enqueue(item);
            item.transform.parent = recycle;
        }
        teamItemList.Clear();
    }

    /// <summary>
    /// Rebuilds the log rows from currentSitePKLogDatas using FactionBattleUI's shared row pool,
    /// then lays out the grid and scrolls to the top.
    /// </summary>
    private void RefreshSitePKLogList()
    {
        FactionBattleUI.RemoveAllPKLogItems();
        foreach (FactionPKLogData pkLogData in currentSitePKLogDatas)
        {
            AttackCityProgressItem item = FactionBattleUI.AddPKLogItem(pkLogList);
            // Each pooled row gets unit scale before its data is applied.
            item.transform.localScale = new Vector3(1f, 1f, 1f);
            item.SetFactionBattleData(pkLogData);
        }
        pkLogList.Reposition();
        sitePKLogAndTeamListScrollView.ResetPosition();
    }

    #endregion

    #region type1Tab基本按钮方法
    /// <summary>
    /// Each tab handler plays the button sound and defers to SwitchTab, which ignores a click on
    /// the tab already open.
    /// </summary>
    public void TagDetailOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        SwitchTab(FBSiteDetailTab.Details);
    }

    public void TabPKLogOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SwitchTab(FBSiteDetailTab.PKLog);
    }

    /// <summary>
    /// Opens the Faction1 troop tab whatever the player's own faction is.
    /// </summary>
    public void TabMyTroopOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SwitchTab(FBSiteDetailTab.FactionTroop1);
    }

    public void TabEnemyTroopOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SwitchTab(FBSiteDetailTab.FactionTroop2);
    }

    /// <summary>
    /// Outside Join, inside the player's own troop, in any other troop state, or at a site of
    /// another faction, the player gets a refusal dialog. Only a troopless player at a site of
    /// their own faction gets the confirmation dialog with the creation price.
    /// </summary>
    public void TeamCreateOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (FactionBattleUI.CurrentPhase == FactionBattlePhase.Join)
        {
            if (FactionBattleUI.FBMyInfo.troopState == FactionTroopState.InMyTroop)
            {
                UISystem.ShowDialog(TextManager.GetText("fb_need_join_battle"));
            }
            else if (FactionBattleUI.FBMyInfo.troopState == FactionTroopState.NoJoinTroop)
            {
                if (FactionBattleUI.FBMyInfo.factionId == UISystem.Instance.factionBattleUI.Sites[CurrentSiteId].factionId)
                {
                    createTeamDlg.SetActive(true);
                    createTeamDlgContentLabel.text = string.Format(TextManager.GetText("fb_create_team_detail"), Constant.factionTroopCreatePrice);
                }
                else
                {
                    UISystem.ShowDialog(TextManager.GetText("fb_create_troop_just_self_site"));
                }
            }
            else
            {
                UISystem.ShowDialog(TextManager.GetText("fb_has_join_troop"));
            }
        }
        else
        {
            UISystem.ShowDialog(TextManager.GetText("fb_no_join_phase_no_troop"));
        }
    }

    /// <summary>
    /// Sends the create request, using the checkbox's active state as the free-join flag;
    /// FactionTeamCreateFinish handles the reply.
    /// </summary>
    public void TeamCreateDlgConfirmOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        NetworkManager.FactionTeamCreate(CurrentSiteId, dlgFreeJoinChecker.activeSelf, Player.FactionBattleType, FactionTeamCreateFinish);
    }

    /// <summary>
    /// The toggled state persists between dialog openings, since only Init resets it.
    /// </summary>
    public void TeamCreateDlgCheckFreeJoinOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        dlgFreeJoinChecker.SetActive(!dlgFreeJoinChecker.activeSelf);
    }

    public void TeamCreateDlgCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        createTeamDlg.SetActive(false);
    }

    /// <summary>
    /// Steps one page back on the log or troop tab and requests that page. At index 0 nothing
    /// happens, and the details tab ignores the button.
    /// </summary>
    public void ButtonPreviousOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        switch (currentTab)
        {
            case FBSiteDetailTab.PKLog:
                if (currentPKLogIndex > 0)
                {
                    currentPKLogIndex--;
                    NetworkManager.FactionSitePkLogList(CurrentSiteId, currentPKLogIndex, Player.FactionBattleType, FactionSitePKLogListFinish);
                }
                break;
            case FBSiteDetailTab.FactionTroop1:
            case FBSiteDetailTab.FactionTroop2:
                if (currentTeamIndex > 0)
                {
                    currentTeamIndex--;
                    NetworkManager.FactionSiteTeams(CurrentSiteId, (int)currentTeamFaction, currentTeamIndex, Player.FactionBattleType, FactionSiteTeamsFinish);
                }
                break;
        }
    }
    /// <summary>
    /// Steps one page forward while the index is below the last page. Example: 3 pages means
    /// indexes 0 to 2, so from index 2 no request is sent. A page count of 0 gives a bound of -1
    /// and blocks every step.
    /// </summary>
    public void ButtonNextOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        switch (currentTab)
        {
            case FBSiteDetailTab.PKLog:
                int maxPKLogIndex = CommonTools.ComputePageCount(pkLogSize, pkLogCntPerPage);
                if (currentPKLogIndex < maxPKLogIndex - 1)
                {
                    currentPKLogIndex++;
                    NetworkManager.FactionSitePkLogList(CurrentSiteId, currentPKLogIndex, Player.FactionBattleType, FactionSitePKLogListFinish);
                }
                break;
            case FBSiteDetailTab.FactionTroop1:
            case FBSiteDetailTab.FactionTroop2:
                int maxTroopIndex = CommonTools.ComputePageCount(teamItemSize, teamItemCntPerPage);
                if (currentTeamIndex < maxTroopIndex - 1)
                {
                    currentTeamIndex++;
                    NetworkManager.FactionSiteTeams(CurrentSiteId, (int)currentTeamFaction, currentTeamIndex, Player.FactionBattleType, FactionSiteTeamsFinish);
                }
                break;
        }
    }
    #endregion

    #region DonateButtons on click
    /// <summary>
    /// Opens the donate panel for the wall. It targets the wall's id and level, sets the title,
    /// clears old progress and asks the server for the wall's donation progress.
    /// </summary>
    public void ButtonWallOnClick()
    {
        donateDetail.SetActive(true);
        currentBuildingID = (int)BuildingId.FactionBattleWall;
        // wallBuildingLevel comes from FactionSiteBuildingDataFinish, so it is 0 if that reply has
        // not arrived.
        currentBuildingLevel = wallBuildingLevel;
        RefreshDonateTitle(1, currentBuildingLevel);
        ResetCanDonateArray();
        NetworkManager.FactionBattleGetSiteDonateLeftData(CurrentSiteId, currentBuildingID, Player.FactionBattleType, FactionSiteDonateLeftFinish);
    }
    /// <summary>
    /// Same flow as ButtonWallOnClick but for the tower, with title entry 0.
    /// </summary>
    public void ButtonTowerOnClick()
    {
        donateDetail.SetActive(true);
        currentBuildingID = (int)BuildingId.FactionBattleTower;
        currentBuildingLevel = towerBuildingLevel;
        RefreshDonateTitle(0, currentBuildingLevel);
        ResetCanDonateArray();
        NetworkManager.FactionBattleGetSiteDonateLeftData(CurrentSiteId, currentBuildingID, Player.FactionBattleType, FactionSiteDonateLeftFinish);
    }
    /// <summary>
    /// Asks for the site's donation log; FactionGetSiteDonateLogFinish shows it.
    /// </summary>
    public void ButtonDonateLogOnClick()
    {
        NetworkManager.FactionBattleGetSiteDonateLogData(CurrentSiteId, Player.FactionBattleType, FactionGetSiteDonateLogFinish);
    }

    void ResetCanDonateArray()
    {
        for (int i = 0; i < canDonate.Length; i++)
        {
            canDonate[i] = 0;
        }
    }

    /// <summary>
    /// Sets each donate button's text from the three requirement counts of buildingLevelData. A
    /// count below donateBoundary gets the full-donate text and any other count the chunked text;
    /// for example, 8000 gives full and 25000 gives chunked. buildingLevelData must be set before
    /// the call.
    /// </summary>
    void RefreshDonateButtonLabel()
    {
        for (int i = 0; i < requiredResourceItems.Length; i++)
        {
            if (buildingLevelData.ConsumeResourceCount1 < donateBoundary)
            {
                donateLabels[0].text = LocalizationTool.GetText("fb_detail_donate_full");
            }
            else
            {
                donateLabels[0].text = LocalizationTool.GetText("fb_detail_donate_thousand");
            }
            if (buildingLevelData.ConsumeResourceCount2 < donateBoundary)
            {
                donateLabels[1].text = LocalizationTool.GetText("fb_detail_donate_full");
            }
            else
            {
                donateLabels[1].text = LocalizationTool.GetText("fb_detail_donate_thousand");
            }
            if (buildingLevelData.ConsumeResourceCount3 < donateBoundary)
            {
                donateLabels[2].text = LocalizationTool.GetText("fb_detail_donate_full");
            }
            else
            {
                donateLabels[2].text = LocalizationTool.GetText("fb_detail_donate_thousand");
            }
        }
    }

    /// <summary>
    /// Entry 0 titles the panel as the tower, any other value as the wall, followed by the
    /// formatted level.
    /// </summary>
    void RefreshDonateTitle(int entry, int currentLevel)
    {
        if (entry == 0)
        {
            string tempStr = TextManager.GetText("fb_detail_tower");
            tempStr += string.Format(TextManager.GetText("fb_detail_building_level"), currentLevel);
            donateDetailTitleLabel.text = tempStr;
        }
        else
        {
            string tempStr = TextManager.GetText("fb_detail_wall");
            tempStr += string.Format(TextManager.GetText("fb_detail_building_level"), currentLevel);
            donateDetailTitleLabel.text = tempStr;
        }
    }
    /// <summary>
    /// Donates to slot 0. The open amount is the required count minus canDonate[0], and a
    /// non-positive result shows a refusal. Otherwise a requirement within donateBoundary sends the
    /// whole open amount, and a larger one sends exactly donateBoundary. Example: required 5000
    /// with canDonate 2000 sends 3000; required 30000 with canDonate 12000 sends 10000.
    /// </summary>
    public void ButtonDonate1OnClick()
    {
        int tempRes = buildingLevelData.ConsumeResourceCount1;
        int tempCanDonate = tempRes - canDonate[0];
        if (buildingLevelData.ConsumeResourceCount1 <= donateBoundary)
        {
            if (tempCanDonate <= 0)
            {
                UISystem.ShowDialog(LocalizationTool.GetText("fb_detail_donate_refuse"));
            }
            else
            {
                // Remembered so that the response can deduct it from the local stock.
                donateResNums[0] = tempCanDonate;
                NetworkManager.FactionBattleSiteDonateResData(CurrentSiteId, currentBuildingID, Convert.ToInt32(requiredResourceItems[0].Resource.Id), tempCanDonate, Player.FactionBattleType, FactionSiteDonateResFinish);
            }
        }
        else
        {
            if (tempCanDonate <= 0)
            {
                UISystem.ShowDialog(LocalizationTool.GetText("fb_detail_donate_refuse"));
            }
            else
            {
                donateResNums[0] = donateBoundary;
                NetworkManager.FactionBattleSiteDonateResData(CurrentSiteId, currentBuildingID, Convert.ToInt32(requiredResourceItems[0].Resource.Id), donateBoundary, Player.FactionBattleType, FactionSiteDonateResFinish);
            }
        }
    }

    /// <summary>
    /// Slot 1 version of ButtonDonate1OnClick, using ConsumeResourceCount2, canDonate[1] and
    /// requiredResourceItems[1].
    /// </summary>
    public void ButtonDonate2OnClick()
    {
        int tempRes = buildingLevelData.ConsumeResourceCount2;
        int tempCanDonate = tempRes - canDonate[1];
        if (buildingLevelData.ConsumeResourceCount2 <= donateBoundary)
        {
            if (tempCanDonate <= 0)
            {
                UISystem.ShowDialog(LocalizationTool.GetText("fb_detail_donate_refuse"));
            }
            else
            {
                donateResNums[1] = tempCanDonate;
                NetworkManager.FactionBattleSiteDonateResData(CurrentSiteId, currentBuildingID, Convert.ToInt32(requiredResourceItems[1].Resource.Id), tempCanDonate, Player.FactionBattleType, FactionSiteDonateResFinish);
            }
        }
        else
        {
            if (tempCanDonate <= 0)
            {
                UISystem.ShowDialog(LocalizationTool.GetText("fb_detail_donate_refuse"));
            }
            else
            {
                donateResNums[1] = donateBoundary;
                NetworkManager.FactionBattleSiteDonateResData(CurrentSiteId, currentBuildingID, Convert.ToInt32(requiredResourceItems[1].Resource.Id), donateBoundary, Player.FactionBattleType, FactionSiteDonateResFinish);
            }
        }
    }

    /// <summary>
    /// Slot 2 version of ButtonDonate1OnClick, using ConsumeResourceCount3, canDonate[2] and
    /// requiredResourceItems[2].
    /// </summary>
    public void ButtonDonate3OnClick()
    {
        int tempRes = buildingLevelData.ConsumeResourceCount3;
        int tempCanDonate = tempRes - canDonate[2];
        if (buildingLevelData.ConsumeResourceCount3 <= donateBoundary)
        {
            if (tempCanDonate <= 0)
            {
                UISystem.ShowDialog(LocalizationTool.GetText("fb_detail_donate_refuse"));
            }
            else
            {
                donateResNums[2] = tempCanDonate;
                NetworkManager.FactionBattleSiteDonateResData(CurrentSiteId, currentBuildingID, Convert.ToInt32(requiredResourceItems[2].Resource.Id), tempCanDonate, Player.FactionBattleType, FactionSiteDonateResFinish);
            }
        }
        else
        {
            if (tempCanDonate <= 0)
            {
                UISystem.ShowDialog(LocalizationTool.GetText("fb_detail_donate_refuse"));
            }
            else
            {
                donateResNums[2] = donateBoundary;
                NetworkManager.FactionBattleSiteDonateResData(CurrentSiteId, currentBuildingID, Convert.ToInt32(requiredResourceItems[2].Resource.Id), donateBoundary, Player.FactionBattleType, FactionSiteDonateResFinish);
            }
        }
    }
    #endregion

    #region DonateButtons on click finish NetworkManage
    /// <summary>
    /// Callback for the donation progress of currentBuildingID. An empty donateRes object shows the
    /// level 0 requirements with every slider at 0. Otherwise it shows the requirements of
    /// currentBuildingLevel with the server's amounts.
    /// </summary>
    public void FactionSiteDonateLeftFinish(JsonObject data)
    {
        int result = Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("FactionSite -> DonateLeft <- Finish --------------- with code:{0} data:{1}", result, data));

        if (NetworkManager.CODE_OK == result)
        {
            JsonObject tempLeftDatas = data["donateRes"] as JsonObject;
            if (tempLeftDatas.Count <= 0)
            {
                buildingLevelData = DataManager.GetBuildingLevelDatas(currentBuildingID).dict[0];
                RefreshResourceLabel();
            }
            else
            {
                buildingLevelData = DataManager.GetBuildingLevelDatas(currentBuildingID).dict[currentBuildingLevel];
                RefreshResourceLabel(tempLeftDatas);
            }
            RefreshDonateButtonLabel();
        }
    }

    /// <summary>
    /// Fills each resource item that has a matching consume entry with that resource and its
    /// required amount, then sets each slider from resData. Slot i pairs requiredResourceItems[i]
    /// with ConsumeResourceCount i+1.
    /// </summary>
    void RefreshResourceLabel(JsonObject resData = null)
    {
        for (int i = 0; i < requiredResourceItems.Length; i++)
        {
            if (i < buildingLevelData.ConsumeResourceList.Count)
            {
                requiredResourceItems[i].gameObject.SetActive(true);
                requiredResourceItems[i].Resource = GameSystem.Resources[(ResourceId)buildingLevelData.ConsumeResourceList[i].d1];
                requiredResourceItems[i].NumberText = buildingLevelData.ConsumeResourceList[i].d2.ToString();
            }
        }
        if (resData != null)
        {
            for (int i = 0; i < sliderLeftREsourceLabels.Length; i++)
            {
                // Progress values are keyed by the resource id as a decimal string; a missing key,
                // or a null resData, counts as 0.
                if (resData.ContainsKey(Convert.ToInt32(requiredResourceItems[i].Resource.Id).ToString()))
                {
                    int tempLeftResNum = Convert.ToInt32(resData[Convert.ToInt32(requiredResourceItems[i].Resource.Id).ToString()]);
                    RefreshSliderLeftResourceLabel(i, tempLeftResNum);
                }
                else
                {
                    RefreshSliderLeftResourceLabel(i, 0);
                }
            }
        }
        else
        {
            for (int i = 0; i < sliderLeftREsourceLabels.Length; i++)
            {
                RefreshSliderLeftResourceLabel(i, 0);
            }
        }
    }

    /// <summary>
    /// Callback for the details tab's building request. Each entry's bid selects the tower, or the
    /// wall for any other id, and its blv is stored and shown. An empty list shows level 0 for both
    /// without touching the stored levels.
    /// </summary>
    public void FactionSiteBuildingDataFinish(JsonObject data)
    {
        int result = Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("FactionSite-> BuildingData <-Finish --------------- with code:{0} data:{1}", result, data));

        if (NetworkManager.CODE_OK == result)
        {
            JsonArray buildingLevelDatas = data["buildings"] as JsonArray;
            int buildingLevel;
            if (buildingLevelDatas.Count <= 0)
            {
                buildingLevel = 0;
                towerLevelLabel.text = string.Format(TextManager.GetText("fb_detail_building_level"), buildingLevel);
                wallLevelLabel.text = string.Format(TextManager.GetText("fb_detail_building_level"), buildingLevel);
            }
            else
            {
                foreach (JsonObject bLData in buildingLevelDatas)
                {
                    // Leaves currentBuildingID at the last entry's id; the wall and tower buttons
                    // set it again before any donation.
                    currentBuildingID = Convert.ToInt32(bLData["bid"]);
                    int tempBLv = Convert.ToInt32(bLData["blv"]);
                    if (currentBuildingID == (int)BuildingId.FactionBattleTower)
                    {
                        towerBuildingLevel = tempBLv;
                        towerLevelLabel.text = string.Format(TextManager.GetText("fb_detail_building_level"), towerBuildingLevel);
                    }
                    else
                    {
                        wallBuildingLevel = tempBLv;
                        wallLevelLabel.text = string.Format(TextManager.GetText("fb_detail_building_level"), wallBuildingLevel);
                    }
                }
            }
            // The site description is redrawn from the packed site id, as in SwitchTab.
            FactionMapCellData factionMapCellData = DataManager.GetFactionMapCellData(CurrentSiteId / 100, CurrentSiteId % 100);
            siteDescriptionLabel.text = TextManager.GetText(string.Format("fb_description_{0}", factionMapCellData.NameLocKey));

        }
    }

    /// <summary>
    /// Callback for a donation. For any building other than the donation target, only its level is
    /// updated. For the target it also changes the panel title and reloads buildingLevelData at the
    /// reported level, since a level-up changes the requirements. It then refreshes the sliders
    /// from leftres.
    /// </summary>
    public void FactionSiteDonateResFinish(JsonObject data)
    {
        int result = Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("FactionSite-> DonateRes <-Finish --------------- with code:{0} data:{1}", result, data));

        if (NetworkManager.CODE_OK == result)
        {
            JsonArray buildingLevelDatas = data["buildings"] as JsonArray; ;
            if (buildingLevelDatas != null)
            {
                foreach (JsonObject bLData in buildingLevelDatas)
                {
                    int bId = Convert.ToInt32(bLData["bid"]);
                    int bLv = Convert.ToInt32(bLData["blv"]);
                    if (bId != currentBuildingID)
                    {
                        if (bId == (int)BuildingId.FactionBattleWall)
                        {
                            wallLevelLabel.text = string.Format(TextManager.GetText("fb_detail_building_level"), bLv);
                            wallBuildingLevel = bLv;
                        }
                        else
                        {
                            towerLevelLabel.text = string.Format(TextManager.GetText("fb_detail_building_level"), bLv);
                            towerBuildingLevel = bLv;
                        }
                    }
                    else
                    {
                        if (bId == (int)BuildingId.FactionBattleWall)
                        {
                            RefreshDonateTitle(1, bLv);
                            wallBuildingLevel = bLv;
                            wallLevelLabel.text = string.Format(TextManager.GetText("fb_detail_building_level"), bLv);
                        }
                        else
                        {
                            RefreshDonateTitle(0, bLv);
                            towerBuildingLevel = bLv;
                            towerLevelLabel.text = string.Format(TextManager.GetText("fb_detail_building_level"), bLv);
                        }
                        currentBuildingLevel = bLv;
                        buildingLevelData = DataManager.GetBuildingLevelDatas(currentBuildingID).dict[currentBuildingLevel];
                        JsonObject tempLeftResOj = bLData["leftres"] as JsonObject;
                        // Sliders are refreshed only when leftres has entries; keys are resource
                        // ids as decimal strings, and a missing one counts as 0.
                        if (tempLeftResOj != null && tempLeftResOj.Count > 0)
                        {
                            for (int j = 0; j < requiredResourceItems.Length; j++)
                            {
                                if (tempLeftResOj.ContainsKey(Convert.ToInt32(requiredResourceItems[j].Resource.Id).ToString()))
                                {
                                    int tempLeftResNum = Convert.ToInt32(tempLeftResOj[Convert.ToInt32(requiredResourceItems[j].Resource.Id).ToString()]);
                                    RefreshSliderLeftResourceLabel(j, tempLeftResNum);
                                }
                                else
                                {
                                    RefreshSliderLeftResourceLabel(j, 0);
                                }
                            }
                        }
                    }
                }
            }
            // Zeroed only after the slider refresh above has used these amounts for the local
            // deduction.
            for (int i = 0; i < donateResNums.Length; i++)
            {
                donateResNums[i] = 0;
            }
            // Guards the label refresh, which reads buildingLevelData.
            if (buildingLevelData != null)
            {
                RefreshDonateButtonLabel();
            }
        }
    }

    /// <summary>
    /// Callback for the donation log. It builds one NGUI-colored text block in which each entry
    /// gives the donor's nick, the donate word, then the name and count of every resource in
    /// resourceIDs that the entry holds with a positive count. On failure the log panel is hidden.
    /// </summary>
    private void FactionGetSiteDonateLogFinish(JsonObject data)
    {
        int result = Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("FactionSite-> DonateLog <-Finish --------------- with code:{0} data:{1}", result, data));

        if (NetworkManager.CODE_OK == result)
        {
            donateLog.SetActive(true);
            JsonArray donateLogDatas = data["logs"] as JsonArray;
            string tempLogStr = string.Empty;
            foreach (JsonObject dLData in donateLogDatas)
            {
                string tempNickStr = dLData["nick"].ToString();
                // [RRGGBB] starts an NGUI color and [-] ends it. Each entry opens and closes with
                // a newline, so a blank line separates entries.
                tempLogStr += "\n[005000]";
                tempLogStr += tempNickStr;
                tempLogStr += " [-][183A46]";
                tempLogStr += TextManager.GetText("fb_detail_donate");
                tempLogStr += "[-] ";
                for (int i = 0; i < resourceIDs.Count; i++)
                {
                    Resource tempRes = resourceIDs[i] as Resource;
                    if (dLData.ContainsKey(((int)tempRes.Id).ToString()))
                    {
                        int tempCount = Convert.ToInt32(dLData[((int)tempRes.Id).ToString()]);
                        // A zero or negative count leaves that resource out of the line.
                        if (tempCount <= 0)
                        {
                            continue;
                        }
                        tempLogStr += "[AB1B1B]";
                        tempLogStr += tempRes.NameText;
                        tempLogStr += " [-][183A46]";
                        tempLogStr += Convert.ToInt32(dLData[((int)tempRes.Id).ToString()]);
                        tempLogStr += "[-] ";
                    }
                }
                tempLogStr += "\n";
            }
            donateLogLabel.text = tempLogStr;
        }
        else
        {
            donateLog.SetActive(false);
        }
    }
    #endregion

    #region Donate close btn
    /// <summary>
    /// Updates donate slot tempCycle, which runs 0 to 2; other values do nothing. It shows the
    /// label as progress/required, sets the slider to their ratio, stores the progress in canDonate
    /// and lowers the local resource count by the slot's donateResNums. Example: progress 4000 of
    /// 10000 shows 4000/10000 and a slider at 0.4.
    /// </summary>
    void RefreshSliderLeftResourceLabel(int tempCycle, int tempLeftResNum)
    {
        if (tempCycle == 0)
        {
            sliderLeftREsourceLabels[0].text = string.Format("{0}/{1}", tempLeftResNum, buildingLevelData.ConsumeResourceCount1);
            GameSystem.ChangeResourceCount(requiredResourceItems[0].Resource.Id, -donateResNums[0]);
            canDonate[0] = tempLeftResNum;
            slider1.value = (float)tempLeftResNum / (float)buildingLevelData.ConsumeResourceCount1;
        }
        else if (tempCycle == 1)
        {
            sliderLeftREsourceLabels[1].text = string.Format("{0}/{1}", tempLeftResNum, buildingLevelData.ConsumeResourceCount2);
            GameSystem.ChangeResourceCount(requiredResourceItems[1].Resource.Id, -donateResNums[1]);
            canDonate[1] = tempLeftResNum;
            slider2.value = (float)tempLeftResNum / (float)buildingLevelData.ConsumeResourceCount2;
        }
        else if (tempCycle == 2)
        {
            sliderLeftREsourceLabels[2].text = string.Format("{0}/{1}", tempLeftResNum, buildingLevelData.ConsumeResourceCount3);
            GameSystem.ChangeResourceCount(requiredResourceItems[2].Resource.Id, -donateResNums[2]);
            canDonate[2] = tempLeftResNum;
            slider3.value = (float)tempLeftResNum / (float)buildingLevelData.ConsumeResourceCount3;
        }
    }
    /// <summary>
    /// Hides the panel and resets both stored building levels, so the next site's wall and tower
    /// buttons do not read this site's levels before its building data arrives.
    /// </summary>
    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        gameObject.SetActive(false);
        towerBuildingLevel = 0;
        wallBuildingLevel = 0;
    }

    /// <summary>
    /// Closes only the donate sub-panel; the details tab stays open.
    /// </summary>
    public void ButtonDonateCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        donateDetail.SetActive(false);
    }

    public void ButtonDonateLogCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        donateLog.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Stores the unpacked current site as the player's last site: 1203 gives posX 12 and posY 3.
    /// </summary>
    public void SetLastSiteRowColumn()
    {
        FactionBattleUI.FBMyInfo.lastSitePosX = CurrentSiteId / 100;
        FactionBattleUI.FBMyInfo.lastSitePosY = CurrentSiteId % 100;
    }

    /// <summary>
    /// Stores the given coordinates directly; unlike SetLastSiteRowColumn, it does not read
    /// CurrentSiteId.
    /// </summary>
    public void SetSiteRowColumn(int row, int col)
    {
        FactionBattleUI.FBMyInfo.sitePosX = row;
        FactionBattleUI.FBMyInfo.sitePosY = col;
    }
}
