/*
 * Runs the activity page. A left list shows the activities, a right list shows reward rows for the
 * selected one, and buttons handle the daily task box, buying the grow fund and eating buns. Init
 * builds the left list from the activity index and creates a status list for each activity in
 * Activity.ActivityStatus. Switching activities fetches statuses from the server when the data is
 * marked dirty, and it redraws from the stored statuses at once. Server pushes update daily task
 * progress and bun state even while the page is hidden. Reward claims mark a status Received and
 * refresh the dots on the left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;
using SLGSanGuo.DataClass;

/// <summary>
/// 活动: 左侧活动列表(ActivitySummaryItem), 右侧奖励列表(ActivityItem), 领奖; 每日任务进度与吃包子推送
/// </summary>
public class ActivityUI : BaseUI
{
    // 升级主城后 City.cs 标记 1005/1006 的数据过期: 主城等级奖励、成长基金
    private const int CityLevelUpRewardActivityId = 1005;
    private const int GrowFundActivityId = 1006;
    // 登陆有奖: 登陆第几天领第几天的奖励
    private const int LoginRewardActivityId = 1002;

    #region 字段
    public UIGrid summaryGrid;
    public UIGrid activityGrid;
    public UIScrollView activityScrollView;
    public GameObject eatBaoZiButton;
    public GameObject dailyTaskBoxButton;
    public GameObject buyGrowFundButton;

    private GameObject summaryItemPrefab;
    private GameObject activityItemPrefab;
    private List<ActivitySummaryItem> summaryItemList = new List<ActivitySummaryItem>();
    private List<ActivityItem> activityItemList = new List<ActivityItem>();
    /// <summary>
    /// The activity shown when the page opens. Init sets it to the first listed activity, and
    /// EnterGrowFund overrides it.
    /// </summary>
    private ActivityId currentActivityId = ActivityId.OnlineReward;
    #endregion

    #region 方法
    void Start()
    {
        UISystem.Instance.activityUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        summaryItemPrefab = Resources.Load("Prefab/ActivitySummaryItem") as GameObject;
        activityItemPrefab = Resources.Load("Prefab/ActivityItem") as GameObject;

        List<ActivityId> activityIds = new List<ActivityId>();
        ActivityIndexDatas indexDatas = DataManager.GetActivityIndexDatas();
        // An activity is listed only if its index entry has a Status above 0 and RewardCount finds
        // reward rows for it, so ids without a reward table are left out.
        foreach (ActivityIndexData indexData in indexDatas.list)
        {
            ActivityId id = (ActivityId)indexData.ID;
            if (indexData.Status > 0 && RewardCount(id) > 0)
                activityIds.Add(id);
        }
        foreach (ActivityId id in activityIds)
        {
            ActivitySummaryItem item = NGUITools.AddChild(summaryGrid.gameObject, summaryItemPrefab).GetComponent<ActivitySummaryItem>();
            item.ActivityId = id;
            item.Event_OnClick = SummaryItemOnClick;
            summaryItemList.Add(item);
            InitActivityStatus(id);
        }
        summaryGrid.repositionNow = true;
        // When no activity is listed, the default OnlineReward id stays current.
        if (activityIds.Count > 0)
        {
            currentActivityId = activityIds[0];
        }
        RefreshChiBaoZi();
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        // Every show redraws the bun state and re-enters the current activity, fetching again if
        // its data is dirty.
        if (visible)
        {
            RefreshChiBaoZi();
            SwitchActivity(currentActivityId);
        }
    }

    /// <summary>
    /// 打开成长基金 (主城成长基金按钮)
    /// </summary>
    public void EnterGrowFund()
    {
        // The id is set first, so when the page is hidden, SetPageVisible(true) switches to it
        // through currentActivityId.
        currentActivityId = (ActivityId)GrowFundActivityId;
        if (IsVisible)
            SwitchActivity(currentActivityId);
        else
            SetPageVisible(true);
    }

    private int RewardCount(ActivityId id)
    {
        // Returns the number of reward rows in each activity's table; every other id gives 0.
        switch (id)
        {
            case ActivityId.OnlineReward: return DataManager.GetOnlineRewardDatas().list.Count;
            case ActivityId.HeroLevelUp: return DataManager.GetHeroLevelRewardDatas().list.Count;
            case ActivityId.DailyTask: return DataManager.GetDailyJobDatas().list.Count;
            case (ActivityId)CityLevelUpRewardActivityId: return DataManager.GetCityLevelUpRewardDatas().list.Count;
            case (ActivityId)GrowFundActivityId: return DataManager.GetGrowFundDatas().list.Count;
            case (ActivityId)LoginRewardActivityId: return DataManager.GetLoginRewardDatas().list.Count;
        }
        return 0;
    }

    private void InitActivityStatus(ActivityId id)
    {
        // Creates one default status per reward row and marks the activity dirty, so the first
        // switch asks the server. A list that already exists is kept untouched.
        if (!Activity.ActivityStatus.ContainsKey(id))
        {
            List<Activity.RewardStatus> statusList = new List<Activity.RewardStatus>();
            for (int i = 0; i < RewardCount(id); i++)
                statusList.Add(new Activity.RewardStatus());
            Activity.ActivityStatus.Add(id, statusList);
            Activity.SetDataDirty((int)id, true);
        }
    }

    /// <summary>
    /// 切换活动, 数据过期时向服务器取各奖励的状态
    /// </summary>
    private void SwitchActivity(ActivityId id)
    {
        currentActivityId = id;
        foreach (ActivitySummaryItem item in summaryItemList)
        {
            item.Select(item.ActivityId == id);
        }
        // An id without a status list only updates the highlight.
        if (!Activity.ActivityStatus.ContainsKey(id))
        {
            return;
        }
        // The request is sent and the rows are drawn right away from the stored statuses; the
        // reply redraws them.
        if (Activity.IsDataDirty((int)id))
        {
            NetworkManager.ActivityFinish((int)id, (data) => ActivityStatusFinish(id, data));
        }
        RefreshActivityItems();
    }

    private void RefreshActivityItems()
    {
        ActivityId id = currentActivityId;
        int count = RewardCount(id);
        // The pool grows to the reward count and extra rows are hidden. For example, switching
        // from 10 rewards to 6 hides rows 6 to 9.
        while (activityItemList.Count < count)
        {
            ActivityItem newItem = NGUITools.AddChild(activityGrid.gameObject, activityItemPrefab).GetComponent<ActivityItem>();
            newItem.Event_OnClick = ActivityItemOnClick;
            activityItemList.Add(newItem);
        }
        for (int i = 0; i < activityItemList.Count; i++)
        {
            ActivityItem item = activityItemList[i];
            item.gameObject.SetActive(i < count);
            if (i >= count)
                continue;
            item.ActId = id;
            item.ItemId = i;
            // All data fields are cleared before one is set, so a reused row never keeps data from
            // another activity.
            item.OnlineRewardData = null;
            item.HeroLevelRewardData = null;
            item.DailyTaskData = null;
            item.CityLevelUpRewardData = null;
            item.GrowFundData = null;
            item.LoginRewardData = null;
            switch (id)
            {
                case ActivityId.OnlineReward: item.OnlineRewardData = DataManager.GetOnlineRewardDatas().list[i]; break;
                case ActivityId.HeroLevelUp: item.HeroLevelRewardData = DataManager.GetHeroLevelRewardDatas().list[i]; break;
                case ActivityId.DailyTask: item.DailyTaskData = DataManager.GetDailyJobDatas().list[i]; break;
                case (ActivityId)CityLevelUpRewardActivityId: item.CityLevelUpRewardData = DataManager.GetCityLevelUpRewardDatas().list[i]; break;
                case (ActivityId)GrowFundActivityId: item.GrowFundData = DataManager.GetGrowFundDatas().list[i]; break;
                case (ActivityId)LoginRewardActivityId: item.LoginRewardData = DataManager.GetLoginRewardDatas().list[i]; break;
            }
        }
        activityGrid.repositionNow = true;
        // The box button shows only on daily tasks before the box is claimed, and the buy button
        // only on the grow fund before it is bought.
        dailyTaskBoxButton.SetActive(id == ActivityId.DailyTask && !Activity.DailyTaskBoxRecv);
        buyGrowFundButton.SetActive(id == (ActivityId)GrowFundActivityId && !Player.BoughtGrowFund);
        RefreshSummaryDots();
    }

    private void RefreshSummaryDots()
    {
        foreach (ActivitySummaryItem item in summaryItemList)
        {
            // A dot marks an activity with at least one reward in Finish state, the only state
            // ActivityItemOnClick will claim.
            item.ShowDot(Activity.ActivityStatus[item.ActivityId].Exists(s => s.state == ActivityState.Finish));
        }
    }

    /// <summary>
    /// activityFinish 回复: {status:[state...]}, 顺序同奖励表; 每日任务另有 {nums:[进度...]}
    /// </summary>
    private void ActivityStatusFinish(ActivityId id, JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ActivityStatusFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK != code)
        {
            return;
        }
        JsonArray states = data["status"] as JsonArray;
        List<Activity.RewardStatus> statusList = Activity.ActivityStatus[id];
        // Copies only up to the shorter of the local list and the reply, so a length mismatch
        // leaves the extra local statuses as they were.
        for (int i = 0; i < statusList.Count && i < states.Count; i++)
        {
            statusList[i].state = (ActivityState)Convert.ToInt32(states[i]);
        }
        Activity.SetDataDirty((int)id, false);
        // Rows are redrawn only if the player is still on this activity. When nums is present, its
        // entries line up by index with the rows.
        if (id == currentActivityId)
        {
            RefreshActivityItems();
            JsonArray nums = data.ContainsKey("nums") ? data["nums"] as JsonArray : null;
            for (int i = 0; nums != null && i < nums.Count && i < activityItemList.Count; i++)
            {
                activityItemList[i].RefreshProgress(Convert.ToInt32(nums[i]));
            }
        }
    }

    /// <summary>
    /// 每日任务进度推送(dailyJobUpdate): {jobid, num}
    /// </summary>
    public void PushRefreshTaskProgress(JsonObject data)
    {
        int jobId = Convert.ToInt32(data["jobid"]);
        int num = Convert.ToInt32(data["num"]);
        List<DailyJobData> jobs = DataManager.GetDailyJobDatas().list;
        // A job that is not in the daily job table is ignored.
        int index = jobs.FindIndex(j => j.JobId == jobId);
        if (index < 0)
        {
            return;
        }
        // Makes sure the status list exists even if Init hasn't built it.
        InitActivityStatus(ActivityId.DailyTask);
        Activity.RewardStatus status = Activity.ActivityStatus[ActivityId.DailyTask][index];
        // Only a Wait status is promoted, so a Received reward isn't reset. For example, JobNum 5
        // and num 5 turn Wait into Finish.
        if (num >= jobs[index].JobNum && status.state == ActivityState.Wait)
        {
            status.state = ActivityState.Finish;
        }
        if (IsVisible && currentActivityId == ActivityId.DailyTask && index < activityItemList.Count)
        {
            activityItemList[index].RefreshProgress(num);
        }
        else
        {
            // 页面未显示时, 下次打开每日任务再取进度
            Activity.SetDataDirty((int)ActivityId.DailyTask, true);
        }
        // Dots need the summary rows, which exist only after Init.
        if (summaryItemList.Count > 0)
        {
            RefreshSummaryDots();
        }
    }

    /// <summary>
    /// 吃包子推送(eatBread): {isopen, isrecv}
    /// </summary>
    public void PushRefreshChiBaoZi(JsonObject data)
    {
        // isopen 1 with isrecv 1 gives 2 (eaten), isopen 1 otherwise gives 1 (can eat), and
        // anything else gives 0.
        if (Convert.ToInt32(data["isopen"]) == 1)
            Activity.EatBaoZiState = Convert.ToInt32(data["isrecv"]) == 1 ? 2 : 1;
        else
            Activity.EatBaoZiState = 0;
        RefreshChiBaoZi();
    }

    /// <summary>
    /// 吃包子按钮: 0 未开放, 1 可吃, 2 已吃
    /// </summary>
    public void RefreshChiBaoZi()
    {
        eatBaoZiButton.SetActive(Activity.EatBaoZiState == 1);
    }
    #endregion

    #region 回调函数
    private void SummaryItemOnClick(ActivitySummaryItem item)
    {
        SwitchActivity(item.ActivityId);
    }

    private void ActivityItemOnClick(ActivityItem item)
    {
        // Only rewards in Finish state can be claimed; clicks on other rows do nothing.
        if (Activity.ActivityStatus[item.ActId][item.ItemId].state != ActivityState.Finish)
        {
            return;
        }
        Action<JsonObject> callback = (data) => GainRewardFinish(item.ActId, item.ItemId, data);
        switch (item.ActId)
        {
            case ActivityId.OnlineReward: NetworkManager.OnlineReward(callback); break;
            case ActivityId.DailyTask: NetworkManager.JobReward(item.DailyTaskData.JobId, callback); break;
            case ActivityId.HeroLevelUp: NetworkManager.ActivityReward(item.HeroLevelRewardData.ID, callback); break;
            case (ActivityId)CityLevelUpRewardActivityId: NetworkManager.ActivityReward(item.CityLevelUpRewardData.Level, callback); break;
            case (ActivityId)GrowFundActivityId:
            case (ActivityId)LoginRewardActivityId:
                // 成长基金、登陆有奖按档依次领取: 服务器给最低的一档
                int first = Activity.ActivityStatus[item.ActId].FindIndex(s => s.state == ActivityState.Finish);
                // The reply is applied to the first Finish tier, not the clicked row. For example,
                // with tiers 0 and 1 Received and tiers 2 and 3 Finish, clicking 3 marks tier 2
                // Received.
                NetworkManager.ActivityReward((int)item.ActId, data => GainRewardFinish(item.ActId, first, data));
                break;
        }
    }

    private void GainRewardFinish(ActivityId id, int itemId, JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GainRewardFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK != code)
        {
            return;
        }
        // The claimed status becomes Received before the dialog is shown.
        Activity.ActivityStatus[id][itemId].state = ActivityState.Received;
        if (id == ActivityId.OnlineReward)
        {
            // Online rewards also update the next online reward id and its start time from the
            // reply when these are given.
            if (data.ContainsKey("olRwID")) Player.OlRwID = Convert.ToInt32(data["olRwID"]);
            if (data.ContainsKey("olRwTime")) Player.OlRwStartTime = Convert.ToInt64(data["olRwTime"]);
        }
        UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"),
            ItemHelper.ReceiveItems(data["reward"] as JsonObject, false, true));
        // The row is redrawn only if its activity is still shown.
        if (id == currentActivityId)
        {
            activityItemList[itemId].RefreshFinishState();
        }
        RefreshSummaryDots();
    }

    public void ButtonDailyTaskBoxOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        NetworkManager.JobBoxReward((data) =>
        {
            if (NetworkManager.CODE_OK == Convert.ToInt32(data["code"]))
            {
                // The box can be claimed once, so the flag is set and the button is hidden before
                // the reward dialog.
                Activity.DailyTaskBoxRecv = true;
                dailyTaskBoxButton.SetActive(false);
                UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"),
                    ItemHelper.ReceiveItems(data["reward"] as JsonObject, false, true));
            }
        });
    }

    /// <summary>
    /// 购买成长基金 (元宝, VIP 限制由服务器判定), 之后主城每升一级可领一档
    /// </summary>
    public void ButtonBuyGrowFundOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        NetworkManager.BuyGrowFund((data) =>
        {
            if (NetworkManager.CODE_OK == Convert.ToInt32(data["code"]))
            {
                Player.YuanBao = Convert.ToInt32(data["diamond"]);
                Player.BoughtGrowFund = true;
                // Marks the grow fund data dirty and re-enters the current activity. This hides
                // the buy button and fetches statuses again when the grow fund is shown.
                Activity.SetDataDirty(GrowFundActivityId, true);
                SwitchActivity(currentActivityId);
            }
        });
    }

    public void ButtonEatBaoZiOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        NetworkManager.EatBaoZi((data) =>
        {
            if (NetworkManager.CODE_OK == Convert.ToInt32(data["code"]))
            {
                // State 2 hides the bun button, and AP is updated when the reply carries it.
                Activity.EatBaoZiState = 2;
                if (data.ContainsKey("ap"))
                    Player.APFloat = Convert.ToSingle(data["ap"]);
                RefreshChiBaoZi();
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
