/*
 * Runs the faction battle shop with two tabs: goods bought with battle medals, listed by the
 * server, and offices from the local office table, starting at the player's current rank. Opening
 * the page shows the goods tab, rebuilds the office rows, refreshes the medal label and requests
 * the goods list. The reply replaces all goods rows and refreshes again. Init ties RefreshInfo to
 * the medal resource count, so any change in medals updates the label and every office row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;
using SLGSanGuo.DataClass;

/// <summary>
/// 势力战商店: 用军功勋章兑换物品(服务器的商品列表), 购买官职(OfficeDatas 表)
/// </summary>
public class FactionBattleShopUI : BaseUI
{
    #region 字段
    public UILabel medalLabel;
    public UIGrid goodsGrid;
    public FactionBattleShopItem shopItemPrefab;
    public UIGrid officerGrid;
    public FactionBattleShopOfficerItem officerItemPrefab;
    public GameObject goodsObject;
    public GameObject officerObject;
    public GameObject officerButton;

    /// <summary>
    /// 还可购买的官职项, 购买后由该项自己移除
    /// </summary>
    public List<FactionBattleShopOfficerItem> officerItemList = new List<FactionBattleShopOfficerItem>();

    /// <summary>
    /// Goods rows from the latest server reply; each reply destroys them all and builds new ones.
    /// </summary>
    private List<FactionBattleShopItem> shopItemList = new List<FactionBattleShopItem>();
    #endregion

    #region 方法
    void Start()
    {
        UISystem.Instance.factionBattleShopUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        // The lambda ignores its argument and redraws everything that RefreshInfo covers.
        GameSystem.Resources[ResourceId.FactionBattleMedal].Event_CountChanged += resource => RefreshInfo();
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            ShowGoods(true);
            ResetOfficerItems();
            RefreshInfo();
            NetworkManager.GetFactionBattleShopGoodsData(Player.FactionBattleType, FactionShopDataCallback);
        }
    }

    /// <summary>
    /// 刷新勋章数与官职项的升级按钮
    /// </summary>
    public void RefreshInfo()
    {
        medalLabel.text = Player.FactionBattleMedal.ToString();
        foreach (FactionBattleShopOfficerItem item in officerItemList)
        {
            // Each row is redrawn with its own id so it is judged again against the new medal
            // count.
            item.Refresh(item.itemID);
        }
    }

    /// <summary>
    /// 官职项有增减后重新排列
    /// </summary>
    public void UpdatePos()
    {
        officerGrid.Reposition();
    }

    /// <summary>
    /// 还有可买的官职才显示官职按钮
    /// </summary>
    public void ShowOfficerButton()
    {
        // When the last office row is gone, the tab button hides and the view falls back to goods,
        // so the office tab is never left open and empty.
        officerButton.SetActive(officerItemList.Count > 0);
        if (officerItemList.Count == 0)
        {
            ShowGoods(true);
        }
    }

    /// <summary>
    /// 当前官职及以上的官职
    /// </summary>
    void ResetOfficerItems()
    {
        foreach (FactionBattleShopOfficerItem item in officerItemList)
        {
            NGUITools.Destroy(item.gameObject);
        }
        officerItemList.Clear();
        foreach (FactionBattleOfficeData data in DataManager.GetFactionBattleOfficeDatas().list)
        {
            // Offices below the player's current one are skipped: with Player.Officer 3, rows are
            // made for ids 3, 4, 5 and up.
            if (data.ID < Player.Officer)
            {
                continue;
            }
            FactionBattleShopOfficerItem item = NGUITools.AddChild(officerGrid.gameObject, officerItemPrefab.gameObject).GetComponent<FactionBattleShopOfficerItem>();
            // Activated here because the clone copies the prefab's active state.
            item.gameObject.SetActive(true);
            item.Init(data.ID);
            officerItemList.Add(item);
        }
        // The rows are laid out and the tab button is updated only after all rows exist.
        UpdatePos();
        ShowOfficerButton();
    }

    void ShowGoods(bool goods)
    {
        goodsObject.SetActive(goods);
        officerObject.SetActive(!goods);
    }
    #endregion

    #region 按钮
    public void ButtonGoodsOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        ShowGoods(true);
    }

    public void ButtonOfficerOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        ShowGoods(false);
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }
    #endregion

    #region 回调函数
    void FactionShopDataCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FactionShopDataCallback --------------- with code:{0} data:{1}", code, data));
        if (code != NetworkManager.CODE_OK)
        {
            return;
        }
        // medalNum is optional; without it the medal count stays as it is.
        if (data.ContainsKey("medalNum"))
        {
            Player.FactionBattleMedal = Convert.ToInt32(data["medalNum"]);
        }
        foreach (FactionBattleShopItem item in shopItemList)
        {
            NGUITools.Destroy(item.gameObject);
        }
        shopItemList.Clear();
        // Each entry carries num, itemid, price, id and type, and type is cast to ItemType.
        foreach (JsonObject goods in data["shop"] as JsonArray)
        {
            FactionBattleShopItem item = NGUITools.AddChild(goodsGrid.gameObject, shopItemPrefab.gameObject).GetComponent<FactionBattleShopItem>();
            item.gameObject.SetActive(true);
            item.Init(Convert.ToInt32(goods["num"]), Convert.ToInt32(goods["itemid"]), Convert.ToInt32(goods["price"]),
                Convert.ToInt32(goods["id"]), (ItemType)Convert.ToInt32(goods["type"]));
            shopItemList.Add(item);
        }
        goodsGrid.Reposition();
        // Runs after the medal count may have changed, so the label and office rows use the server
        // value.
        RefreshInfo();
    }
    #endregion
}
