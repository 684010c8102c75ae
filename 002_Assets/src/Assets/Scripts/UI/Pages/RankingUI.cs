/*
 * One ranking page with two modes. Player rankings are requested from the server for each tab
 * type. The faction battle kill ranking is built from AcRankingList and KoRankingData, which are
 * filled from outside before RefreshForACRankingData is called. Both modes rebuild the rows
 * through ClearRankItems and AddRankItem and then set the separate self row. rankType remembers
 * the tab last requested so a late reply for another tab is dropped. Hiding the page raises
 * Event_RankPageClose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

/// <summary>
/// 排行榜: 玩家排行(战力/内政/武将, 来自服务器 rankData) 或势力战击杀排行(由 FactionBattleUI 填入 AcRankingList)
/// </summary>
public class RankingUI : BaseUI
{
    #region 字段
    /// <summary>排行类型: 与玩家信息里的 rtype 相同</summary>
    public const int RANK_TYPE_FIGHTING = 1;
    public const int RANK_TYPE_BUILDING = 2;
    public const int RANK_TYPE_HEROS = 3;

    public UIGrid rankGrid;
    public RechargeActivityRankItem rankItemPrefab;
    public RechargeActivityRankItem selfRankItem;
    public GameObject playerRankTabs;
    public UILabel titleLabel;

    /// <summary>
    /// 势力战击杀排行
    /// </summary>
    public List<ACRankingData> AcRankingList = new List<ACRankingData>();
    /// <summary>
    /// 势力战中自己(军团)的排行
    /// </summary>
    public ACRankingData KoRankingData = new ACRankingData();

    /// <summary>
    /// Raised every time the page is hidden through SetPageVisible(false), including from the close
    /// button.
    /// </summary>
    public Action Event_RankPageClose;

    private List<RechargeActivityRankItem> rankItemList = new List<RechargeActivityRankItem>();
    /// <summary>
    /// The tab whose reply is awaited. A reply is applied only when its rtype matches this value.
    /// </summary>
    private int rankType = RANK_TYPE_FIGHTING;
    #endregion

    #region 方法
    void Start()
    {
        UISystem.Instance.rankingUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        // Runs after the base has hidden the page, so listeners see it closed.
        if (!visible && Event_RankPageClose != null)
        {
            Event_RankPageClose();
        }
    }

    /// <summary>
    /// 打开玩家排行
    /// </summary>
    public void EnterMeWithRankType(int type)
    {
        // The page opens before the reply arrives. Rows from the previous view stay until
        // GetRankingDataCallback clears them.
        SetPageVisible(true);
        ShowPlayerRank(type);
    }

    void ShowPlayerRank(int type)
    {
        rankType = type;
        playerRankTabs.SetActive(true);
        // The title key is built from the type, so type 2 gives "rank_type_2".
        titleLabel.text = LocalizationTool.GetText(string.Format("rank_type_{0}", type));
        NetworkManager.GetRankingData(type, GetRankingDataCallback);
    }

    /// <summary>
    /// 势力战击杀排行已更新
    /// </summary>
    public void RefreshForACRankingData()
    {
        // The kill ranking has no tabs and sends no request. It only draws the lists already
        // stored.
        playerRankTabs.SetActive(false);
        titleLabel.text = LocalizationTool.GetText("fb_rank");
        ClearRankItems();
        foreach (ACRankingData data in AcRankingList)
        {
            // Kill ranking rows get a null handler, so clicking them opens nothing.
            AddRankItem(data.ranking, data.playerName, data.nkill, null);
        }
        rankGrid.Reposition();
        selfRankItem.SetContent(KoRankingData.ranking, KoRankingData.playerName, KoRankingData.nkill);
    }

    void ClearRankItems()
    {
        foreach (RechargeActivityRankItem item in rankItemList)
        {
            NGUITools.Destroy(item.gameObject);
        }
        rankItemList.Clear();
    }

    void AddRankItem(int rank, string name, int value, UIEventListener.VoidDelegate onClick)
    {
        RechargeActivityRankItem item = NGUITools.AddChild(rankGrid.gameObject, rankItemPrefab.gameObject).GetComponent<RechargeActivityRankItem>();
        item.gameObject.SetActive(true);
        item.SetContent(rank, name, value);
        // Assignment replaces any earlier handler on this object, and null clears it.
        UIEventListener.Get(item.gameObject).onClick = onClick;
        rankItemList.Add(item);
    }
    #endregion

    #region 按钮
    public void ButtonFightingRankOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        ShowPlayerRank(RANK_TYPE_FIGHTING);
    }

    public void ButtonBuildingRankOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        ShowPlayerRank(RANK_TYPE_BUILDING);
    }

    public void ButtonHerosRankOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        ShowPlayerRank(RANK_TYPE_HEROS);
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }
    #endregion

    #region 回调函数
    void GetRankingDataCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetRankingDataCallback --------------- with code:{0} data:{1}", code, data));
        // If the user switches from tab 1 to tab 2 before tab 1's reply arrives, that reply has
        // rtype 1 and is ignored.
        if (code != NetworkManager.CODE_OK || Convert.ToInt32(data["rtype"]) != rankType)
        {
            return;
        }
        ClearRankItems();
        foreach (JsonObject rank in data["list"] as JsonArray)
        {
            // Copied into a local per iteration so each row's lambda opens its own player.
            int uid = Convert.ToInt32(rank["uid"]);
            AddRankItem(Convert.ToInt32(rank["rank"]), Convert.ToString(rank["nick"]), Convert.ToInt32(rank["val"]),
                go => UISystem.Instance.playerInfoUI.EnterMeWithPlayerInfoTypeAndPlayerId(
                    uid == Player.UID ? PlayerInfoType.mine : PlayerInfoType.familyEnemy, uid, PKType.FromRank));
        }
        rankGrid.Reposition();
        JsonObject self = data["self"] as JsonObject;
        // The self row shows the rank and value from the server next to the local player's name.
        selfRankItem.SetContent(Convert.ToInt32(self["rank"]), Player.PlayerName, Convert.ToInt32(self["val"]));
    }
    #endregion
}
