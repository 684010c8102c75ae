/*
 * Runs the arena page: each time the page is shown it asks the server for the rival list, and it
 * rebuilds one item per rival from the reply. Clicking a rival not yet beaten starts a fight.
 * Reset and box-claim requests go to the server first, and the daily counters change only when a
 * successful reply comes back. Each counter property setter redraws the labels, so the callbacks
 * assign through the properties rather than the fields. The rival being fought is kept in
 * fightingItem, so the fight callback can mark that rival's result and pass its heroes, armies,
 * name and icon to the battle replay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

/// <summary>
/// 锦标赛(竞技场): 对手列表, 挑战, 重置对手, 按胜场领取宝箱; 勋章商店入口
/// 每日次数来自 Player 的每日数据 (arenaReset/arenaPk/arenaBoxRecv/arenaWin)
/// </summary>
public class TournamentUI : BaseUI
{
    #region 字段
    public UIGrid grid;
    public TournamentPlayerItem playerItemPrefab;
    public UILabel fightCountLabel;
    public UILabel winCountLabel;
    public UILabel resetCountLabel;
    public UILabel boxLabel;
    public GameObject boxButton;

    /// <summary>
    /// Items created by ResetRivals; they are destroyed and replaced on every rebuild.
    /// </summary>
    private List<TournamentPlayerItem> playerItemList = new List<TournamentPlayerItem>();
    /// <summary>
    /// The rival from the last click, read by TournamentFightCallback when the reply arrives.
    /// </summary>
    private TournamentPlayerItem fightingItem;
    private int resetCount;
    private int fightCount;
    private int boxReceive;
    private int winCount;
    #endregion

    #region 属性
    /// <summary>今日已重置次数</summary>
    public int ResetCount
    {
        get { return resetCount; }
        set { resetCount = value; RefreshCountLabels(); }
    }

    /// <summary>今日已挑战次数</summary>
    public int FightCount
    {
        get { return fightCount; }
        set { fightCount = value; RefreshCountLabels(); }
    }

    /// <summary>今日已领取的宝箱数 (每胜一场得一个宝箱)</summary>
    public int BoxReceive
    {
        get { return boxReceive; }
        set { boxReceive = value; RefreshCountLabels(); }
    }

    /// <summary>今日胜场</summary>
    public int WinCount
    {
        get { return winCount; }
        set { winCount = value; RefreshCountLabels(); }
    }

    /// <summary>可领取的宝箱数</summary>
    public int BoxCanReceive
    {
        // Wins not yet turned into claimed boxes, clamped at zero; for example 3 wins with 1 box
        // claimed gives 2.
        get { return Mathf.Max(0, winCount - boxReceive); }
    }
    #endregion

    #region 方法
    void Start()
    {
        UISystem.Instance.tournamentUI = this;
        // Keeps the page hidden until SetPageVisible(true) is called.
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        RefreshCountLabels();
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            // The rival list is fetched again on every show, so it matches the server after fights
            // or resets made elsewhere.
            NetworkManager.GetTournamentInfo(TournamentInfoCallback);
        }
    }

    void RefreshCountLabels()
    {
        // The setters can run before the labels are wired, so this returns early; only
        // fightCountLabel is checked, and the other labels are assumed to be set whenever it is.
        if (fightCountLabel == null)
        {
            return;
        }
        fightCountLabel.text = fightCount.ToString();
        winCountLabel.text = winCount.ToString();
        // Shows the resets still left out of the daily maximum; with a maximum of 5 and 2 used it
        // reads "3/5", and it never goes below 0.
        resetCountLabel.text = string.Format("{0}/{1}", Mathf.Max(0, Player.MaxTournamentResetCount - resetCount), Player.MaxTournamentResetCount);
        boxLabel.text = BoxCanReceive.ToString();
        // The claim button is only shown while at least one box is claimable.
        boxButton.SetActive(BoxCanReceive > 0);
    }

    /// <summary>
    /// 按服务器的对手列表生成对手项
    /// </summary>
    void ResetRivals(JsonArray rivals)
    {
        // Old items are destroyed before the reply is read, so a null rivals array leaves the grid
        // empty.
        foreach (TournamentPlayerItem item in playerItemList)
        {
            NGUITools.Destroy(item.gameObject);
        }
        playerItemList.Clear();
        if (rivals == null)
        {
            return;
        }
        foreach (JsonObject rival in rivals)
        {
            TournamentPlayerItem item = NGUITools.AddChild(grid.gameObject, playerItemPrefab.gameObject).GetComponent<TournamentPlayerItem>();
            item.gameObject.SetActive(true);
            item.Reset();
            item.RivalId = Convert.ToInt32(rival["rivalid"]);
            item.PeerUid = Convert.ToInt32(rival["peerUid"]);
            item.playerNameLabel.text = Convert.ToString(rival["nick"]);
            item.playerIconItem.HeadIconId = Convert.ToInt32(rival["headIcon"]);
            // Missing or non-array armys/heros become empty arrays, so AddArmys and the later
            // battle setup always get an array.
            item.ArmysArray = rival["armys"] as JsonArray ?? new JsonArray();
            item.HerosArray = rival["heros"] as JsonArray ?? new JsonArray();
            item.AddArmys();
            item.RefreshFightForce();
            item.IsWin = Convert.ToBoolean(rival["win"]);
            item.Event_OnClick = PlayerItemOnClick;
            playerItemList.Add(item);
        }
        // Called once after all children are added, so the grid lays them out a single time.
        grid.Reposition();
    }

    void PlayerItemOnClick(TournamentPlayerItem item)
    {
        // Rivals already beaten ignore clicks, so no fight request is sent for them.
        if (item.IsWin)
        {
            return;
        }
        fightingItem = item;
        NetworkManager.TournamentFight(item.RivalId, GameSystem.normalPkSoldiers, TournamentFightCallback);
    }

    public void ButtonResetOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // At the daily limit no request is sent; a dialog with a jump action to the recharge page
        // is shown instead.
        if (resetCount >= Player.MaxTournamentResetCount)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("no_tournament_reset_count"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty,
                RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"));
            return;
        }
        NetworkManager.ResetTournament(ResetTournamentCallback);
    }

    public void ButtonBoxOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (BoxCanReceive > 0)
        {
            // Asks for the next unclaimed box by index: with 1 box already claimed it requests box
            // 2.
            NetworkManager.GetTournamentReward(boxReceive + 1, TournamentRewardCallback);
        }
    }

    /// <summary>
    /// 勋章商店
    /// </summary>
    public void ButtonMedalShopOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // The arena page is hidden before the medal market opens.
        SetPageVisible(false);
        UISystem.Instance.marketUI.EnterMeFromMarket(MarketType.Medal);
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }
    #endregion

    #region 回调函数
    void TournamentInfoCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("TournamentInfoCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            ResetRivals(data["rivals"] as JsonArray);
        }
    }

    void ResetTournamentCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ResetTournamentCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            // A reset can cost diamonds; the balance is updated only when the reply carries it.
            if (data.ContainsKey("diamond"))
            {
                Player.YuanBao = Convert.ToInt32(data["diamond"]);
            }
            // Assigned through the property so the remaining-reset label updates; the new rival
            // list follows in the same reply.
            ResetCount = Convert.ToInt32(data["arenaReset"]);
            ResetRivals(data["rivals"] as JsonArray);
        }
    }

    void TournamentFightCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("TournamentFightCallback --------------- with code:{0} data:{1}", code, data));
        if (code != NetworkManager.CODE_OK)
        {
            return;
        }
        // The server's totals replace the local counters; they are not incremented here.
        FightCount = Convert.ToInt32(data["arenaPk"]);
        WinCount = Convert.ToInt32(data["arenaWin"]);
        if (fightingItem != null)
        {
            // A result of 1 marks this rival as won, which blocks further clicks on it.
            fightingItem.IsWin = Convert.ToInt32(data["result"]) == 1;
            // 战斗回放
            UISystem.Instance.preBattleUI.BattleType = BattleType.PK;
            // The enemy side is built from the arrays saved on the rival item when the list was
            // created.
            UISystem.Instance.preBattleUI.AddEnemyHeroAndArmys(fightingItem.HerosArray, fightingItem.ArmysArray);
            UISystem.Instance.battleUI.BattleFieldPrepare(fightingItem.PeerUid, Player.HeadIconId, fightingItem.playerIconItem.HeadIconId,
                Player.PlayerName, fightingItem.playerNameLabel.text);
            UISystem.Instance.battleUI.FightCallback(data, BattleType.PK);
        }
    }

    void TournamentRewardCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("TournamentRewardCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            // Assigned through the property, so BoxCanReceive and the claim button refresh before
            // the reward dialog opens.
            BoxReceive = Convert.ToInt32(data["arenaBoxRecv"]);
            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"),
                ItemHelper.ReceiveItems(data["reward"] as JsonObject, false, true));
        }
    }
    #endregion
}
