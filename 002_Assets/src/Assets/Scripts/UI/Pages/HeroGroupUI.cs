/*
 * Keeps named hero line-ups (groups) and applies one of them to the player's heroes in one step.
 * Army and building groups share one index space: the buttons show the army range, or the range
 * shifted by MAX_HERO_GROUP_COUNT when entered for buildings. Init must run before the first
 * Enter, because it creates the group buttons. The first Enter fetches all line-ups into
 * heroGroupDict and heroGroupNameDict, and later Enters reuse them. Saving one container uploads
 * the whole current group as JSON. Apply resolves each entry to a live storage and hands them all
 * to HeroDispatch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

/// <summary>
/// 武将编队: 为军队(掠夺/攻城)或建筑保存多套武将阵容, 一键派驻
/// 编队 0..MAX_HERO_GROUP_COUNT-1 为军队编队, 之后为建筑编队
/// </summary>
public class HeroGroupUI : BaseUI
{
    #region 字段
    public UIGrid buttonGrid;
    public UIGrid groupGrid;
    public UIScrollView groupScrollView;
    public UILabel titleLabel;

    private GameObject buttonItemPrefab;
    private GameObject groupItemPrefab;
    private List<HeroGroupButtonItem> buttonItemList = new List<HeroGroupButtonItem>();
    private List<HeroGroupItem> groupItemList = new List<HeroGroupItem>();
    // 编队索引 -> 该编队中每个容器的武将
    private Dictionary<int, List<HeroGroup>> heroGroupDict = new Dictionary<int, List<HeroGroup>>();
    private Dictionary<int, string> heroGroupNameDict = new Dictionary<int, string>();
    private HeroStorageType currentStorageType = HeroStorageType.invadeSoldier;
    private int currentIndex = 0;
    /// <summary>
    /// Set only after a successful fetch, so a failed fetch is retried on the next Enter.
    /// </summary>
    private bool dataLoaded = false;
    #endregion

    #region 方法
    void Start()
    {
        UISystem.Instance.heroGroupUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        buttonItemPrefab = Resources.Load("Prefab/HeroGroupButtonItem") as GameObject;
        groupItemPrefab = Resources.Load("Prefab/HeroGroupItem") as GameObject;
        // One button per group slot. SwitchToHeroGroup relabels the same buttons for the army or
        // the building range.
        for (int i = 0; i < Constant.MAX_HERO_GROUP_COUNT; i++)
        {
            buttonItemList.Add(NGUITools.AddChild(buttonGrid.gameObject, buttonItemPrefab).GetComponent<HeroGroupButtonItem>());
        }
        buttonGrid.repositionNow = true;
    }

    public void EnterMeFromBuildingPage()
    {
        Enter(HeroStorageType.building);
    }

    public void EnterMeFromAttackCityPage()
    {
        Enter(HeroStorageType.attackCityPreparedSoldier);
    }

    public void EnterMeFormInvadePage()
    {
        Enter(HeroStorageType.invadeSoldier);
    }

    private void Enter(HeroStorageType storageType)
    {
        currentStorageType = storageType;
        titleLabel.text = LocalizationTool.GetText(storageType == HeroStorageType.building ? "building_hero_group" : "army_hero_group");
        SetPageVisible(true, 0, 0);
        if (dataLoaded)
        {
            SwitchToHeroGroup(IndexOffset, true);
        }
        else
        {
            NetworkManager.GetHeroGroupData(GetHeroGroupDataFinish);
        }
    }

    private int IndexOffset
    {
        // If MAX_HERO_GROUP_COUNT were 4, army groups would use indices 0–3 and building groups
        // 4–7, so the second button would map to index 1 or to index 5.
        get { return currentStorageType == HeroStorageType.building ? Constant.MAX_HERO_GROUP_COUNT : 0; }
    }

    /// <summary>
    /// 切换到某个编队
    /// </summary>
    /// <param name="index">编队索引</param>
    /// <param name="refresh">是否刷新编队内容</param>
    public void SwitchToHeroGroup(int index, bool refresh)
    {
        currentIndex = index;
        for (int i = 0; i < buttonItemList.Count; i++)
        {
            int buttonIndex = i + IndexOffset;
            // Buttons are renumbered on every switch, because the same objects serve both ranges.
            buttonItemList[i].Index = buttonIndex;
            string name;
            // Groups without a saved name get an empty label.
            buttonItemList[i].HeroGroupName = heroGroupNameDict.TryGetValue(buttonIndex, out name) ? name : string.Empty;
            // Only the button whose index equals the selected group shows as pressed.
            buttonItemList[i].button.Press = buttonIndex == index;
        }
        // With refresh false only the buttons change; the group items keep their content.
        if (refresh)
        {
            RefreshGroupItems();
        }
    }

    /// <summary>
    /// 当前编队的各个容器(军队或建筑), 没有数据的容器补上空编队
    /// </summary>
    private List<HeroGroup> CurrentHeroGroups()
    {
        List<HeroGroup> groups;
        // Creates and stores an empty list on first access, so HeroGroupsToJson can later index
        // heroGroupDict[currentIndex] without a missing key.
        if (!heroGroupDict.TryGetValue(currentIndex, out groups))
        {
            groups = new List<HeroGroup>();
            heroGroupDict.Add(currentIndex, groups);
        }
        // The containers available right now: built buildings that can hold heroes, or soldier
        // types with EnableShow set.
        List<int> storageIds = new List<int>();
        if (currentStorageType == HeroStorageType.building)
        {
            foreach (Building building in GameSystem.Buildings.Values)
                if (building.Level > 0 && building.HeroMaxCount > 0) storageIds.Add((int)building.Id);
        }
        else
        {
            foreach (Soldier soldier in GameSystem.Soldiers.Values)
                if (soldier.EnableShow) storageIds.Add((int)soldier.Id);
        }
        foreach (int storageId in storageIds)
        {
            // Adds an empty entry for each available container not yet in the group. These entries
            // stay in the stored list.
            if (groups.Find(g => g.storageId == storageId && g.heroStorageType == currentStorageType) == null)
            {
                HeroGroup group = new HeroGroup();
                group.heroStorageType = currentStorageType;
                group.storageId = storageId;
                groups.Add(group);
            }
        }
        // Returns a new list holding only entries of the current type whose container is still
        // available. Entries for the other type or for unavailable containers stay stored, and
        // HeroGroupsToJson still uploads them.
        return groups.FindAll(g => g.heroStorageType == currentStorageType && storageIds.Contains(g.storageId));
    }

    private void RefreshGroupItems()
    {
        List<HeroGroup> groups = CurrentHeroGroups();
        // The item pool only grows. Items past the group count are hidden, not destroyed.
        while (groupItemList.Count < groups.Count)
        {
            groupItemList.Add(NGUITools.AddChild(groupGrid.gameObject, groupItemPrefab).GetComponent<HeroGroupItem>());
        }
        for (int i = 0; i < groupItemList.Count; i++)
        {
            groupItemList[i].gameObject.SetActive(i < groups.Count);
            if (i < groups.Count)
            {
                groupItemList[i].Reset(groups[i]);
            }
        }
        groupGrid.repositionNow = true;
    }

    /// <summary>
    /// 武将选择界面确认后保存编队中一个容器的武将, 并同步给服务器
    /// </summary>
    public void SaveCurrentSingleHeroGroup(IHeroStorage storage, List<Hero> heros)
    {
        HeroGroupStorage groupStorage = storage as HeroGroupStorage;
        // A storage that is not a HeroGroupStorage is ignored, and nothing is saved or uploaded.
        if (groupStorage == null)
        {
            return;
        }
        groupStorage.SetHerosToList(heros);
        RefreshGroupItems();
        // Uploads the whole current group, not only the changed container. The reply is only
        // logged, so the local change stays whatever the server answers.
        NetworkManager.SetHeroGroupData(currentIndex, HeroGroupsToJson(currentIndex), (data) =>
        {
            int code = Convert.ToInt32(data["code"]);
            Debug.Log(string.Format("SetHeroGroupDataFinish --------------- with code:{0} data:{1}", code, data));
        });
    }

    /// <summary>
    /// 编队数据: {name, groups:[{type, sid, heros:[heroId]}]}
    /// </summary>
    private JsonObject HeroGroupsToJson(int index)
    {
        // Produces e.g. {"name":"", "groups":[{"type":t,"sid":s,"heros":[h1,h2]}]}, with one entry
        // for every stored container of both types.
        JsonObject obj = new JsonObject();
        string name;
        obj["name"] = heroGroupNameDict.TryGetValue(index, out name) ? name : string.Empty;
        JsonArray groupArray = new JsonArray();
        foreach (HeroGroup group in heroGroupDict[index])
        {
            JsonObject groupObj = new JsonObject();
            groupObj["type"] = (int)group.heroStorageType;
            groupObj["sid"] = group.storageId;
            JsonArray heroArray = new JsonArray();
            foreach (HeroId heroId in group.heroIdList)
            {
                heroArray.Add((int)heroId);
            }
            groupObj["heros"] = heroArray;
            groupArray.Add(groupObj);
        }
        obj["groups"] = groupArray;
        return obj;
    }

    /// <summary>
    /// lineupGet 回复: {lineups:[{lineid, data:{name, groups:[...]}}]}
    /// </summary>
    private void GetHeroGroupDataFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetHeroGroupDataFinish --------------- with code:{0} data:{1}", code, data));
        // On failure the old data and the dataLoaded flag stay as they were.
        if (NetworkManager.CODE_OK != code)
        {
            return;
        }
        // Both maps are cleared before parsing, so line-ups missing from the reply disappear
        // locally.
        heroGroupDict.Clear();
        heroGroupNameDict.Clear();
        JsonArray lineups = data["lineups"] as JsonArray;
        if (lineups != null)
        {
            foreach (JsonObject lineup in lineups)
            {
                int index = Convert.ToInt32(lineup["lineid"]);
                JsonObject lineupData = lineup["data"] as JsonObject;
                List<HeroGroup> groups = new List<HeroGroup>();
                // A line-up without a data object is stored as an empty group list.
                if (lineupData != null)
                {
                    if (lineupData.ContainsKey("name"))
                        heroGroupNameDict[index] = lineupData["name"].ToString();
                    foreach (JsonObject groupObj in lineupData["groups"] as JsonArray)
                    {
                        HeroGroup group = new HeroGroup();
                        group.heroStorageType = (HeroStorageType)Convert.ToInt32(groupObj["type"]);
                        group.storageId = Convert.ToInt32(groupObj["sid"]);
                        foreach (object heroId in groupObj["heros"] as JsonArray)
                            group.heroIdList.Add((HeroId)Convert.ToInt32(heroId));
                        groups.Add(group);
                    }
                }
                heroGroupDict[index] = groups;
            }
        }
        dataLoaded = true;
        // Opens the first group of the current range, e.g. index 0 when entered for armies.
        SwitchToHeroGroup(IndexOffset, true);
    }
    #endregion

    #region 回调函数
    /// <summary>
    /// 按当前编队派驻武将
    /// </summary>
    public void ButtonApplyOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        Dictionary<IHeroStorage, List<Hero>> toDispatch = new Dictionary<IHeroStorage, List<Hero>>();
        // Uses CurrentHeroGroups, so available containers with no saved heroes are dispatched with
        // an empty list.
        foreach (HeroGroup group in CurrentHeroGroups())
        {
            IHeroStorage storage = null;
            switch (group.heroStorageType)
            {
                case HeroStorageType.building:
                    storage = GameSystem.Buildings[(BuildingId)group.storageId];
                    break;
                case HeroStorageType.invadeSoldier:
                    storage = GameSystem.Soldiers[(SoldierId)group.storageId].InvadeSoldierStorage;
                    break;
                case HeroStorageType.attackCityPreparedSoldier:
                    storage = GameSystem.Soldiers[(SoldierId)group.storageId].AttackCityPreparedSoldierStorage;
                    break;
            }
            // Types outside the three cases leave storage null, and that entry is skipped.
            if (storage == null)
            {
                continue;
            }
            List<Hero> heros = new List<Hero>();
            foreach (HeroId heroId in group.heroIdList)
            {
                Hero hero;
                // Heroes that are unknown or not gained are dropped from the list for their
                // container.
                if (GameSystem.Heros.TryGetValue(heroId, out hero) && hero.Gained)
                    heros.Add(hero);
            }
            toDispatch.Add(storage, heros);
        }
        HeroDispatch.DispatchGroup(toDispatch, (freeFailList, dispatchFailList) =>
        {
            // Any free or dispatch failure shows a dialog and keeps the page open; only a full
            // success closes it.
            if (freeFailList.Count + dispatchFailList.Count > 0)
            {
                UISystem.ShowDialog(LocalizationTool.GetText("hero_group_dispatch_part_failed"));
            }
            else
            {
                SetPageVisible(false);
            }
        });
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }
    #endregion
}
