using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;
using SLGSanGuo.DataClass;

/// <summary>
/// 商人特卖: 按城池等级列出 TraderDatas 的商品, 每日购买次数有限, 用元宝重置次数
/// </summary>
public class ExclusiveShopUI : BaseUI
{
    #region 字段
    public UIGrid grid;
    public ExclusiveShopItem shopItemPrefab;
    public UILabel buyCountLabel;
    public UILabel resetCostLabel;

    private List<ExclusiveShopItem> shopItemList = new List<ExclusiveShopItem>();
    #endregion

    #region 方法
    void Start()
    {
        UISystem.Instance.exclusiveShopUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        Player.Instance.Event_TraderBuyCountChanged += UpdateCountLabels;
        Player.Instance.Event_TraderRefreshCountChanged += UpdateCountLabels;
        City.Instance.Event_LevelChanged += ResetShopItems;
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            ResetShopItems();
            UpdateCountLabels();
        }
    }

    /// <summary>
    /// 城池等级已达到的特卖商品
    /// </summary>
    void ResetShopItems()
    {
        foreach (ExclusiveShopItem item in shopItemList)
        {
            NGUITools.Destroy(item.gameObject);
        }
        shopItemList.Clear();
        foreach (TraderData traderData in DataManager.GetTraderDatas().list)
        {
            if (traderData.Level > City.CityLevel)
            {
                continue;
            }
            ExclusiveShopItem item = NGUITools.AddChild(grid.gameObject, shopItemPrefab.gameObject).GetComponent<ExclusiveShopItem>();
            item.gameObject.SetActive(true);
            item.Reset(traderData);
            shopItemList.Add(item);
        }
        grid.Reposition();
    }

    void UpdateCountLabels()
    {
        buyCountLabel.text = string.Format("{0}/{1}", Mathf.Max(0, Constant.TRADER_BUY_MAX - Player.TraderBuyCount), Constant.TRADER_BUY_MAX);
        resetCostLabel.text = Player.TraderResetCost.ToString();
    }

    /// <summary>
    /// 购买特卖商品
    /// </summary>
    public void BuyShopItem(int traderDataId)
    {
        NetworkManager.BuyExclusiveShopItem(traderDataId, BuyExclusiveShopItemCallback);
    }

    /// <summary>
    /// 用元宝重置购买次数
    /// </summary>
    public void ResetBuyCountOnCLick()
    {
        if (Player.YuanBao < Player.TraderResetCost)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty,
                RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"));
            return;
        }
        NetworkManager.ResetTraderBuyCount(ResetTraderBuyCountCallback);
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }
    #endregion

    #region 回调函数
    void BuyExclusiveShopItemCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("BuyExclusiveShopItemCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            Player.YuanBao = Convert.ToInt32(data["diamond"]);
            Player.TraderBuyCount = Convert.ToInt32(data["nTraderBuy"]);
            ItemHelper.ReceiveItems(data["reward"] as JsonObject, true, true);
        }
    }

    void ResetTraderBuyCountCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ResetTraderBuyCountCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            Player.YuanBao = Convert.ToInt32(data["diamond"]);
            Player.TraderResetCount = Convert.ToInt32(data["nTraderReset"]);
            Player.TraderBuyCount = Convert.ToInt32(data["nTraderBuy"]);
        }
    }
    #endregion
}
