using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;
using SLGSanGuo.DataClass;

/// <summary>
/// 神秘商店: 按城池等级列出 SecretShopDatas 的商品, 每日购买次数有限, 用元宝重置次数
/// </summary>
public class SecretShopUI : BaseUI
{
    #region 字段
    public UIGrid grid;
    public SecretShopItem shopItemPrefab;
    public UILabel buyCountLabel;
    public UILabel resetCostLabel;

    private List<SecretShopItem> shopItemList = new List<SecretShopItem>();
    #endregion

    #region 方法
    void Start()
    {
        UISystem.Instance.secretShopUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        Player.Instance.Event_SecretShopBuyCountChanged += UpdateCountLabels;
        Player.Instance.Event_SecretShopRefreshCountChanged += UpdateCountLabels;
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
    /// 城池等级已达到的神秘商品
    /// </summary>
    void ResetShopItems()
    {
        foreach (SecretShopItem item in shopItemList)
        {
            NGUITools.Destroy(item.gameObject);
        }
        shopItemList.Clear();
        foreach (SecretShopData shopData in DataManager.GetSecretShopDatas().list)
        {
            if (shopData.Level > City.CityLevel)
            {
                continue;
            }
            SecretShopItem item = NGUITools.AddChild(grid.gameObject, shopItemPrefab.gameObject).GetComponent<SecretShopItem>();
            item.gameObject.SetActive(true);
            item.Reset(shopData);
            shopItemList.Add(item);
        }
        grid.Reposition();
    }

    void UpdateCountLabels()
    {
        buyCountLabel.text = string.Format("{0}/{1}", Mathf.Max(0, Constant.SECRET_SHOP_BUY_MAX - Player.SecretShopBuyCount), Constant.SECRET_SHOP_BUY_MAX);
        resetCostLabel.text = Player.SecretShopResetCost.ToString();
    }

    /// <summary>
    /// 购买神秘商品
    /// </summary>
    public void BuyShopItem(int secretShopDataId)
    {
        NetworkManager.BuySecretShopItem(secretShopDataId, BuySecretShopItemCallback);
    }

    /// <summary>
    /// 用元宝重置购买次数
    /// </summary>
    public void ResetBuyCountOnCLick()
    {
        if (Player.YuanBao < Player.SecretShopResetCost)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty,
                RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"));
            return;
        }
        NetworkManager.ResetSecretShopBuyCount(ResetSecretShopBuyCountCallback);
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }
    #endregion

    #region 回调函数
    void BuySecretShopItemCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("BuySecretShopItemCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            Player.YuanBao = Convert.ToInt32(data["diamond"]);
            Player.SecretShopBuyCount = Convert.ToInt32(data["nMysticBuy"]);
            ItemHelper.ReceiveItems(data["reward"] as JsonObject, true, true);
        }
    }

    void ResetSecretShopBuyCountCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ResetSecretShopBuyCountCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            Player.YuanBao = Convert.ToInt32(data["diamond"]);
            Player.SecretShopResetCount = Convert.ToInt32(data["nMysticReset"]);
            Player.SecretShopBuyCount = Convert.ToInt32(data["nMysticBuy"]);
        }
    }
    #endregion
}
