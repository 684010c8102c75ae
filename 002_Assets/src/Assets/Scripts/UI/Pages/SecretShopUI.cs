/*
 * Specialises ExclusiveShopUI for the secret shop. The property overrides point the base class's
 * buy limit, buy and reset counters and reset cost at Player's secret shop fields. Buy and reset
 * requests go to the secret shop network calls but reuse the base callbacks. Init subscribes to
 * counter changes and city level changes.
 */
using System;
using SimpleJson;
using SLGSanGuo.DataClass;

/// <summary>
/// 神秘商店: 按城池等级列出 SecretShopDatas 的商品, 每日购买次数有限, 用元宝重置次数; 商人特卖的页面, 换成神秘商人的名字
/// </summary>
public class SecretShopUI : ExclusiveShopUI
{
    protected override int BuyMax { get { return Constant.SECRET_SHOP_BUY_MAX; } }
    protected override int BuyCount { get { return Player.SecretShopBuyCount; } set { Player.SecretShopBuyCount = value; } }
    /// <summary>
    /// Write-only here. The base assigns it, and the value lands in Player.SecretShopResetCount.
    /// </summary>
    protected override int ResetCount { set { Player.SecretShopResetCount = value; } }
    protected override int ResetCost { get { return Player.SecretShopResetCost; } }
    protected override string CountKey { get { return "Mystic"; } }

    protected override void Start()
    {
        UISystem.Instance.secretShopUI = this;
        pageGameObject.SetActive(false);
    }

    public override void Init()
    {
        Player.Instance.Event_SecretShopBuyCountChanged += UpdateCountLabels;
        Player.Instance.Event_SecretShopRefreshCountChanged += UpdateCountLabels;
        // The item list depends on city level, so a level change rebuilds it.
        City.Instance.Event_LevelChanged += ResetShopItems;
    }

    protected override void AddShopItems()
    {
        foreach (SecretShopData shopData in DataManager.GetSecretShopDatas().list)
        {
            // An item shows once the city reaches its level. For example, a level 5 city lists
            // items with levels 1 to 5.
            if (shopData.Level <= City.CityLevel)
            {
                AddShopItem<SecretShopItem>().Reset(shopData);
            }
        }
    }

    /// <summary>
    /// 购买神秘商品
    /// </summary>
    public override void BuyShopItem(int secretShopDataId)
    {
        NetworkManager.BuySecretShopItem(secretShopDataId, BuyShopItemCallback);
    }

    protected override void ResetBuyCount()
    {
        NetworkManager.ResetSecretShopBuyCount(ResetBuyCountCallback);
    }
}
