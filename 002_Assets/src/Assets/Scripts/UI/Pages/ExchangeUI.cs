/*
 * Shows the exchange activity page. Opening it first checks that the activity is still running,
 * then refreshes the countdown and asks the server for the exchange list. The reply updates the
 * end time and fills a pool of ActivityExchangeItem rows under the grid. While the page is
 * visible, Update redraws the countdown about once per second. Init must run before the first
 * reply arrives, because new rows are cloned from the prefab it loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

/// <summary>
/// 兑换活动: 活动期间用道具/资源兑换奖励(ActivityExchangeItem), 显示剩余时间
/// </summary>
public class ExchangeUI : BaseUI
{
    #region 字段
    public UIGrid exchangeGrid;
    public UIScrollView exchangeScrollView;
    public UILabel leftTimeLabel;

    /// <summary>
    /// Loaded in Init; NGUITools.AddChild clones it for each new row.
    /// </summary>
    private GameObject exchangeItemPrefab;
    /// <summary>
    /// A row pool that only grows: rows beyond the current list length are hidden, not destroyed,
    /// and are reused on the next reply.
    /// </summary>
    private List<ActivityExchangeItem> exchangeItemList = new List<ActivityExchangeItem>();
    private float timer = 0f;
    #endregion

    #region 方法
    void Start()
    {
        UISystem.Instance.exchangeUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        exchangeItemPrefab = Resources.Load("Prefab/ActivityExchangeItem") as GameObject;
    }

    void Update()
    {
        if (!IsVisible)
        {
            return;
        }
        // Counts down by the frame time and resets to one second, so the label is rewritten about
        // once per second rather than every frame.
        timer -= RealTime.deltaTime;
        if (timer <= 0f)
        {
            timer = 1f;
            RefreshLeftTime();
        }
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        // Opening is refused once the activity has ended, and the base page state is left
        // untouched; hiding is never blocked.
        if (visible && !CheckIfExchangeActivityOpen())
        {
            return;
        }
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            // Drawn at once from the stored end time so the label is filled while the request is
            // pending.
            RefreshLeftTime();
            NetworkManager.RequestActivityExchangeDatas(RequestActivityExchangeDatasFinish);
        }
    }

    /// <summary>
    /// 兑换活动是否还在进行, 已结束时提示并关闭界面
    /// </summary>
    public bool CheckIfExchangeActivityOpen()
    {
        if (Player.IsExchangeActivityOpen)
        {
            return true;
        }
        UISystem.ShowDialog(LocalizationTool.GetText("exchange_activity_closed"), null, ConfirmStyle.NoButton);
        // This method is also called while the page is up, and then it closes the page; the hidden
        // path of SetPageVisible skips this check, so there is no loop.
        if (IsVisible)
        {
            SetPageVisible(false);
        }
        return false;
    }

    private void RefreshLeftTime()
    {
        // Example: an end time 90 seconds after now gives 90000 ms. Once the end time has passed,
        // the value is zero or negative and the label is cleared.
        long leftMs = (long)(Player.ExchangeActivityEndTime - DateTime.Now).TotalMilliseconds;
        leftTimeLabel.text = leftMs > 0 ? CommonTools.TimeToFormat2(leftMs, true) : string.Empty;
    }

    /// <summary>
    /// swapData 回复: {endTime, list:[{swapid, name, rewardType, rewardId, rewardNum, sourceType1, sourceId1, sourceNum1, sourceType2, sourceId2, sourceNum2, snum, maxnum}]}
    /// </summary>
    private void RequestActivityExchangeDatasFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("RequestActivityExchangeDatasFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK != code)
        {
            return;
        }
        // endTime is optional; without it the stored end time, and so the countdown, stays as it
        // was.
        if (data.ContainsKey("endTime"))
        {
            Player.SetExchengeActivityEndTime(Convert.ToInt64(data["endTime"]));
        }
        JsonArray list = data["list"] as JsonArray;
        // Example: with 5 pooled rows and 3 entries, rows 0 to 2 are refilled and rows 3 to 4 are
        // hidden. With 2 pooled rows and 3 entries, one row is cloned first.
        while (exchangeItemList.Count < list.Count)
        {
            exchangeItemList.Add(NGUITools.AddChild(exchangeGrid.gameObject, exchangeItemPrefab).GetComponent<ActivityExchangeItem>());
        }
        for (int i = 0; i < exchangeItemList.Count; i++)
        {
            exchangeItemList[i].gameObject.SetActive(i < list.Count);
            if (i < list.Count)
            {
                exchangeItemList[i].Reset(ParseExchangeData(list[i] as JsonObject));
            }
        }
        // The number and visibility of the rows changed, so the grid is laid out again and the
        // scroll view goes back to its start.
        exchangeGrid.repositionNow = true;
        exchangeScrollView.ResetPosition();
    }

    private ActivityExchangeData ParseExchangeData(JsonObject obj)
    {
        ActivityExchangeData exchangeData = new ActivityExchangeData();
        exchangeData.exchangeId = Convert.ToInt32(obj["swapid"]);
        exchangeData.name = obj["name"].ToString();
        exchangeData.rewardType = Convert.ToInt32(obj["rewardType"]);
        exchangeData.rewardId = Convert.ToInt32(obj["rewardId"]);
        exchangeData.rewardNum = Convert.ToInt32(obj["rewardNum"]);
        exchangeData.sourceType1 = Convert.ToInt32(obj["sourceType1"]);
        exchangeData.sourceId1 = Convert.ToInt32(obj["sourceId1"]);
        exchangeData.sourceNum1 = Convert.ToInt32(obj["sourceNum1"]);
        // Only the second cost is optional, and a missing part reads as type, id and count 0; the
        // other fields are read with no presence check.
        exchangeData.sourceType2 = obj.ContainsKey("sourceType2") ? Convert.ToInt32(obj["sourceType2"]) : 0;
        exchangeData.sourceId2 = obj.ContainsKey("sourceId2") ? Convert.ToInt32(obj["sourceId2"]) : 0;
        exchangeData.sourceNum2 = obj.ContainsKey("sourceNum2") ? Convert.ToInt32(obj["sourceNum2"]) : 0;
        exchangeData.exchangeCount = Convert.ToInt32(obj["snum"]);
        exchangeData.maxExchangeCount = Convert.ToInt32(obj["maxnum"]);
        return exchangeData;
    }
    #endregion

    #region 回调函数
    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }
    #endregion
}
