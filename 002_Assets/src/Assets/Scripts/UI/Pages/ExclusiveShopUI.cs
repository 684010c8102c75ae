/*
 * Lists the trader items that the city level has unlocked and shows the purchases left and the
 * ingot cost of a reset. It sends buy and reset requests, and their replies write back the ingot
 * balance and counts. A subclass swaps the virtual properties and request methods for its own
 * table, counts and calls, while the listing, labels and reply handling are shared. Init hooks the
 * count labels to the player's count events and the item list to city level changes, so both stay
 * current after the first opening.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;
using SLGSanGuo.DataClass;

/// <summary>
/// 商人特卖: 按城池等级列出 TraderDatas 的商品, 每日购买次数有限, 用元宝重置次数.
/// 神秘商店 (SecretShopUI) 同此, 只换成它的表、次数和请求 (下面的虚成员)
/// </summary>
public class ExclusiveShopUI : BaseUI
{
    #region 字段
    public UIGrid grid;
    public GameObject shopItemPrefab;
    public UILabel buyCountLabel;
    public UILabel resetCostLabel;

    /// <summary>
    /// Every row spawned by AddShopItem, kept so that ResetShopItems can destroy them all before a
    /// rebuild.
    /// </summary>
    private List<GameObject> shopItemList = new List<GameObject>();
    #endregion

    #region 商人的名字 (神秘商店换成它的)
    protected virtual int BuyMax { get { return Constant.TRADER_BUY_MAX; } }
    protected virtual int BuyCount { get { return Player.TraderBuyCount; } set { Player.TraderBuyCount = value; } }
    protected virtual int ResetCount { set { Player.TraderResetCount = value; } }
    protected virtual int ResetCost { get { return Player.TraderResetCost; } }
    /// <summary>回复里次数的名字: nTraderBuy, nTraderReset</summary>
    protected virtual string CountKey { get { return "Trader"; } }
    #endregion

    #region 方法
    protected virtual void Start()
    {
        UISystem.Instance.exclusiveShopUI = this;
        pageGameObject.SetActive(false);
    }

    public virtual void Init()
    {
        Player.Instance.Event_TraderBuyCountChanged += UpdateCountLabels;
        Player.Instance.Event_TraderRefreshCountChanged += UpdateCountLabels;
        // Rebuilds the list on every city level change, whether or not the page is visible, so
        // newly unlocked items appear.
        City.Instance.Event_LevelChanged += ResetShopItems;
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            // Rebuilt from scratch on each opening, so the rows always match the current city
            // level.
            ResetShopItems();
            UpdateCountLabels();
        }
    }

    /// <summary>
    /// 城池等级已达到的特卖商品
    /// </summary>
    protected void ResetShopItems()
    {
        foreach (GameObject item in shopItemList)
        {
            NGUITools.Destroy(item);
        }
        shopItemList.Clear();
        AddShopItems();
        grid.Reposition();
    }

    protected virtual void AddShopItems()
    {
        foreach (TraderData traderData in DataManager.GetTraderDatas().list)
        {
            // Example: at city level 5, items of level 1 to 5 are listed and items of level 6 are
            // left out.
            if (traderData.Level <= City.CityLevel)
            {
                AddShopItem<ExclusiveShopItem>().Reset(traderData);
            }
        }
    }

    protected T AddShopItem<T>() where T : Component
    {
        GameObject item = NGUITools.AddChild(grid.gameObject, shopItemPrefab);
        // The clone copies the prefab's active state, so it is activated here.
        item.SetActive(true);
        shopItemList.Add(item);
        return item.GetComponent<T>();
    }

    protected void UpdateCountLabels()
    {
        // The remaining purchases have a floor of zero: with BuyMax 10 and BuyCount 12 this shows
        // 0/10, not -2/10.
        buyCountLabel.text = string.Format("{0}/{1}", Mathf.Max(0, BuyMax - BuyCount), BuyMax);
        resetCostLabel.text = ResetCost.ToString();
    }

    /// <summary>
    /// 购买特卖商品
    /// </summary>
    public virtual void BuyShopItem(int traderDataId)
    {
        NetworkManager.BuyExclusiveShopItem(traderDataId, BuyShopItemCallback);
    }

    /// <summary>
    /// 用元宝重置购买次数
    /// </summary>
    public void ResetBuyCountOnCLick()
    {
        // Checked locally before sending. When there are too few ingots, a dialog offers a jump to
        // the recharge page and no request is made.
        if (Player.YuanBao < ResetCost)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty,
                RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"));
            return;
        }
        ResetBuyCount();
    }

    protected virtual void ResetBuyCount()
    {
        NetworkManager.ResetTraderBuyCount(ResetBuyCountCallback);
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }
    #endregion

    #region 回调函数
    protected void BuyShopItemCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("{0}.BuyShopItemCallback --------------- with code:{1} data:{2}", GetType().Name, code, data));
        if (code == NetworkManager.CODE_OK)
        {
            Player.YuanBao = Convert.ToInt32(data["diamond"]);
            // The key is built from CountKey, giving nTraderBuy here; a subclass with another
            // CountKey reads its own field from the reply.
            BuyCount = Convert.ToInt32(data["n" + CountKey + "Buy"]);
            ItemHelper.ReceiveItems(data["reward"] as JsonObject, true, true);
        }
    }

    protected void ResetBuyCountCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("{0}.ResetBuyCountCallback --------------- with code:{1} data:{2}", GetType().Name, code, data));
        if (code == NetworkManager.CODE_OK)
        {
            Player.YuanBao = Convert.ToInt32(data["diamond"]);
            // Both counts are taken from the server reply, not reset locally; the reset count is
            // written before the buy count.
            ResetCount = Convert.ToInt32(data["n" + CountKey + "Reset"]);
            BuyCount = Convert.ToInt32(data["n" + CountKey + "Buy"]);
        }
    }
    #endregion
}
