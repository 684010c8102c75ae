/*
 * Runs the main city hub: its buttons open other pages through OpenPage, and its activity buttons
 * share one grid that is laid out again whenever a button's visibility changes. Init must be
 * called once to wire the player and page events and set the starting button and red-dot states.
 * Update works only while the page is visible; it checks family chat each frame and refreshes the
 * online-reward countdown and the secret shop button once per second. Assigning RobberCount to its
 * own value is the refresh path for both robber buttons. A stroll sets isStrolling, sends the
 * random-event request, and RandomEventFinish applies the reply and clears the flag.
 */
using System;
using UnityEngine;
using SimpleJson;

/// <summary>
/// 主城界面: 城池(CityContent)、城内功能按钮、盗贼、活动与充值入口、逛街(随机事件)
/// </summary>
public class CityUI : BaseUI
{
    #region 字段
    public CityContent cityContent;
    public CityFireVFX cityFireVFX;
    public CitySmokeVFX smokeVFX;
    public IconSliderItem armyTrainSliderItem;

    public UIGrid activityButtonGrid;
    public GameObject attackRobberButton;
    public UILabel robberCountLabel;
    public GameObject robberBossButton;
    public GameObject heroPayButton;
    public UISprite heroPayHeadSprite;
    public GameObject opTotalPayButton;
    public GameObject opTotalPayRedDot;
    public GameObject dailyRechargeButton;
    public GameObject dailyRechargeRedDot;
    public GameObject growFundButton;
    public GameObject giftBagButton;
    public GameObject giftBagRedDot;
    public GameObject monthCardRedDot;
    public GameObject mailRedDot;
    public GameObject chatRedDot;
    public GameObject familyRedDot;
    public GameObject taskRedDot;
    public GameObject exchangeButton;
    public GameObject secretShopButton;
    public UILabel onlineRewardLabel;

    // 逛街(老虎机)
    public GameObject autoTigerMachine;
    public UILabel strollResultLabel;
    public UILabel strollCountLabel;

    /// <summary>
    /// Never negative, because every write goes through the RobberCount setter.
    /// </summary>
    private int robberCount = 0;
    private bool needShowRobberBoss = false;
    /// <summary>
    /// Set when family chat needs an update and cleared only by MarkAllFamilyMessagedRead, so the
    /// check in Update fires once per unread spell.
    /// </summary>
    private bool familyMessageUnread = false;
    /// <summary>
    /// Blocks a second stroll request while one is pending; it is cleared when the reply is handled
    /// or the machine panel is closed.
    /// </summary>
    private bool isStrolling = false;
    /// <summary>
    /// Starts at 0, so the first visible frame refreshes the countdown straight away.
    /// </summary>
    private float onlineRewardTimer = 0f;
    #endregion

    #region 属性
    public int RobberCount
    {
        get { return robberCount; }
        set
        {
            // Negative values are clamped, so -2 is stored as 0.
            robberCount = Mathf.Max(0, value);
            robberCountLabel.text = robberCount.ToString();
            // The attack button stays visible at count 0 if GameSystem still reports a live
            // robber.
            AttackRobberButtonVisible = robberCount > 0 || GameSystem.HasRobberAlive();
            // The boss button needs both the flag and Robber.hasBoss. Hiding the button clears the
            // flag, so it stays hidden until NeedShowRobberBoss is set true again.
            RobberBossButtonVisible = needShowRobberBoss && Robber.hasBoss;
        }
    }

    public bool NeedShowRobberBoss
    {
        get { return needShowRobberBoss; }
        set
        {
            needShowRobberBoss = value;
            // Shows the button without checking Robber.hasBoss; the next RobberCount refresh
            // applies that check.
            RobberBossButtonVisible = value;
        }
    }

    public bool AttackRobberButtonVisible
    {
        get { return attackRobberButton.activeSelf; }
        set
        {
            attackRobberButton.SetActive(value);
            // All activity buttons share one grid, so any visibility change triggers a relayout.
            activityButtonGrid.repositionNow = true;
        }
    }

    public bool RobberBossButtonVisible
    {
        get { return robberBossButton.activeSelf; }
        set
        {
            robberBossButton.SetActive(value);
            if (!value)
            {
                // Hiding the boss button also drops the request to show it.
                needShowRobberBoss = false;
            }
            activityButtonGrid.repositionNow = true;
        }
    }
    #endregion

    #region 方法
    void Start()
    {
        UISystem.Instance.cityUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        cityContent.Init();

        autoTigerMachine.SetActive(false);
        heroPayButton.SetActive(Player.HeroPayShow > 0);
        opTotalPayButton.SetActive(Player.OpTotalPayShow);
        dailyRechargeButton.SetActive(Player.DailyRechargeShow);
        growFundButton.SetActive(!Player.BoughtGrowFund);
        exchangeButton.SetActive(Player.IsExchangeActivityOpen);
        // Keeps the exchange button in step with the activity's end time after Init.
        Player.Instance.Event_ExchangeActivityEndTimeChanged += () => exchangeButton.SetActive(Player.IsExchangeActivityOpen);
        Player.Instance.Event_StrollCountChanged += UpdateStrollCount;
        Player.Instance.Event_LastSecretShopShowTimeChanged += UpdateSecretShopButton;
        // The event carries no value; reassigning the current count reruns the setter's visibility
        // logic.
        UISystem.Instance.preBattleUI.Event_RobberCountChanged += () => { RobberCount = robberCount; };
        UISystem.Instance.mailUI.Event_HasUnreadMail += unread => mailRedDot.SetActive(unread);
        UISystem.Instance.worldChatUI.Event_HasUnreadPrivateChat += unread => chatRedDot.SetActive(unread);
        Player.Instance.Event_MonthCardDaysChanged += UpdateMonthCardDot;
        Player.Instance.Event_SuperMonthCardDaysChanged += UpdateMonthCardDot;

        // Red dots start hidden until the mail and chat events report something unread.
        mailRedDot.SetActive(false);
        chatRedDot.SetActive(false);
        RobberCount = robberCount;
        UpdateStrollCount();
        UpdateMonthCardDot();
        CheckGiftBagButton();
        CheckFamilyDotVisibility();
    }

    void Update()
    {
        if (!IsVisible)
        {
            return;
        }
        // Raises the family dot only once; later ChatNeedUpdate signals are ignored until the
        // messages are marked read.
        if (Player.Family != null && Player.Family.ChatNeedUpdate && !familyMessageUnread)
        {
            familyMessageUnread = true;
            CheckFamilyDotVisibility();
        }
        // Throttles the countdown and secret-shop refresh to once per real second.
        onlineRewardTimer -= RealTime.deltaTime;
        if (onlineRewardTimer <= 0f)
        {
            onlineRewardTimer = 1f;
            string time = CurrentOnlineRewardTime();
            // An empty string means no countdown, so the label is hidden.
            onlineRewardLabel.gameObject.SetActive(time != string.Empty);
            onlineRewardLabel.text = time;
            UpdateSecretShopButton();
        }
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            // Showing the page refreshes the robber buttons, the family dot, the city notices and
            // the button grid.
            RobberCount = robberCount;
            CheckFamilyDotVisibility();
            cityContent.CheckCityUpgradeNotify();
            cityContent.CheckProtectedNotify();
            activityButtonGrid.repositionNow = true;
        }
        else
        {
            // Hiding the page closes the stroll machine and clears isStrolling.
            CloseAutoTigerMachineOnClick();
        }
    }

    /// <summary>
    /// 当前在线奖励的剩余时间, 已可领取或无在线奖励时为空
    /// </summary>
    public string CurrentOnlineRewardTime()
    {
        var onlineRewardData = DataManager.GetOnlineRewardData(Player.OlRwID);
        if (onlineRewardData == null)
        {
            return string.Empty;
        }
        // The 1000L keeps the millisecond sum in long arithmetic. Start 1,000,000 plus 600 s gives
        // 1,600,000; at server time 1,300,000, there are 300,000 ms left to format.
        long leftMs = Player.OlRwStartTime + onlineRewardData.OnlineSecond * 1000L - GameSystem.GetCurrentServerTimeLong();
        if (leftMs <= 0)
        {
            return string.Empty;
        }
        return CommonTools.TimeToFormat2(leftMs, true);
    }

    public void ShowHeroPayButton(int heroId)
    {
        // A non-positive id hides the button; the head sprite changes only for a hero known to
        // GameSystem.
        heroPayButton.SetActive(heroId > 0);
        if (heroId > 0 && GameSystem.Heros.ContainsKey((HeroId)heroId))
        {
            heroPayHeadSprite.spriteName = GameSystem.Heros[(HeroId)heroId].HeroData.Image;
        }
        activityButtonGrid.repositionNow = true;
    }

    public void ShowOpTotalPayButton(bool show)
    {
        // The red dot follows the button: shown together and hidden together.
        opTotalPayButton.SetActive(show);
        ShowOpTotalPayButtonRedDot(show);
        activityButtonGrid.repositionNow = true;
    }

    public void ShowOpTotalPayButtonRedDot(bool show)
    {
        opTotalPayRedDot.SetActive(show);
    }

    public void ShowDailyRechargeButton(bool show)
    {
        dailyRechargeButton.SetActive(show);
        ShowDailyRechargeButtonRedDot(show);
        activityButtonGrid.repositionNow = true;
    }

    public void ShowDailyRechargeButtonRedDot(bool show)
    {
        dailyRechargeRedDot.SetActive(show);
    }

    public void HideGrowFundButton()
    {
        growFundButton.SetActive(false);
        activityButtonGrid.repositionNow = true;
    }

    /// <summary>
    /// 月卡/至尊月卡有未领取的元宝时显示红点
    /// </summary>
    public void UpdateMonthCardDot()
    {
        // Each card counts only while it has days left and today's reward has not been received.
        bool monthCard = Player.MonthCardDays > 0 && !Player.MonthCardRecv;
        bool superMonthCard = Player.SuperMonthCardDays > 0 && !Player.SuperMonthCardRecv;
        monthCardRedDot.SetActive(monthCard || superMonthCard);
    }

    /// <summary>
    /// 礼包: 有可领或可买的礼包时显示按钮, 可领时显示红点
    /// </summary>
    public void CheckGiftBagButton()
    {
        // The button shows when a bag can be claimed or bought; the red dot only when one can be
        // claimed.
        bool canGain = Player.CanGainGiftBagRechargeId > 0;
        giftBagButton.SetActive(canGain || Player.CanBuyGiftBagRechargeId > 0);
        giftBagRedDot.SetActive(canGain);
        activityButtonGrid.repositionNow = true;
    }

    /// <summary>
    /// 家族红点: 未签到、未读聊天、家族远征或家族战队可领奖
    /// </summary>
    public void CheckFamilyDotVisibility()
    {
        // A player with no family never sees the dot. Otherwise any one condition shows it: not
        // checked in today, unread family chat, or a finished family team or fight team.
        bool show = Player.FamilyId > 0
            && (!Player.TodayCheckIn
                || familyMessageUnread
                || Player.FamilyTeamState == FamilyTeamState.Finished
                || Player.FamilyFightTeamState == FamilyFightTeamState.Finished);
        familyRedDot.SetActive(show);
    }

    public void MarkAllFamilyMessagedRead()
    {
        familyMessageUnread = false;
        CheckFamilyDotVisibility();
    }

    private void UpdateStrollCount()
    {
        strollCountLabel.text = Player.StrollCount.ToString();
    }
    #endregion

    #region 回调函数
    public void ButtonArmyTrainOnClick()
    {
        OpenPage(UISystem.Instance.armyTrainingUI);
    }

    /// <summary>
    /// 武将养成: 训练场建成后打开, 否则提示(同 AltarUI.GoHeroTrainOnClick)
    /// </summary>
    public void ButtonHeroTrainOnClick()
    {
        // Opens only when the training house has a level above 0 and is not under construction;
        // otherwise a message picked by the build state is shown.
        Building house = GameSystem.Buildings[BuildingId.HeroTrainHouse];
        if (house.Level > 0 && house.BuildState != BuildingState.Construction)
        {
            OpenPage(UISystem.Instance.heroTrainingUI);
        }
        else
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
            UISystem.ShowDialog(LocalizationTool.GetText(house.BuildState == BuildingState.Construction ? "hero_train_in_construction" : "hero_train_unavailable"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal);
        }
    }

    /// <summary>
    /// 祭坛: 祭坛建成后打开, 否则提示(同 HeroTrainingUI.ButtonGoAltarOnClick)
    /// </summary>
    public void ButtonAltarOnClick()
    {
        Building altar = GameSystem.Buildings[BuildingId.Altar];
        // The altar opens only when it has a level above 0 and its state is not building;
        // otherwise a dialog picked by that state is shown.
        if (altar.Level > 0 && altar.BuildState != BuildingState.building)
        {
            OpenPage(UISystem.Instance.altarUI);
        }
        else
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
            UISystem.ShowDialog(LocalizationTool.GetText(altar.BuildState == BuildingState.building ? "altar_in_construction" : "altar_in_unavailable"));
        }
    }

    public void ButtonArmyAcademyOnClick()
    {
        OpenPage(UISystem.Instance.armyAcademyUI);
    }

    public void ButtonVassalsOnClick()
    {
        OpenPage(UISystem.Instance.vassalsUI);
    }

    public void ButtonFamilyOnClick()
    {
        OpenPage(UISystem.Instance.familyUI);
    }

    /// <summary>
    /// 点击主城: 城池详情
    /// </summary>
    public void CityComponentHomeTownOnClick()
    {
        OpenPage(UISystem.Instance.cityDetailUI);
    }

    /// <summary>
    /// 查看下一城级的升级条件与解锁内容
    /// </summary>
    public void ButtonCityLevelInfoOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Previews the next level. With no data for that level, ShowCityLevelUpContent returns and
        // no page appears.
        UISystem.Instance.cityLevelUpUI.ShowCityLevelUpContent(City.CityLevel + 1, true);
    }

    public void ButtonTaskOnClick()
    {
        OpenPage(UISystem.Instance.taskUI);
    }

    public void ButtonActivityOnClick()
    {
        OpenPage(UISystem.Instance.activityUI);
    }

    public void ButtonExchangeOnClick()
    {
        OpenPage(UISystem.Instance.exchangeUI);
    }

    /// <summary>
    /// 礼包: 先领已买的, 否则买下一个
    /// </summary>
    public void ButtonGiftBagOnClick()
    {
        int rechargeId = Player.CanGainGiftBagRechargeId;
        // A bought bag waiting to be claimed takes priority over the next one to buy; when both
        // ids are 0, the gift page opens with id 0.
        UISystem.Instance.giftBagUI.RechargeId = rechargeId > 0 ? rechargeId : Player.CanBuyGiftBagRechargeId;
        OpenPage(UISystem.Instance.giftBagUI);
    }

    /// <summary>
    /// 月卡/至尊月卡: 购买或领取今日奖励
    /// </summary>
    public void ButtonMonthCardOnClick()
    {
        UISystem.Instance.giftBagUI.RechargeId = Constant.MONTH_CARD_RECHARGE_ID;
        OpenPage(UISystem.Instance.giftBagUI);
    }

    /// <summary>
    /// 成长基金: 活动页的成长基金
    /// </summary>
    public void ButtonGrowFundOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.activityUI.EnterGrowFund();
    }

    public void ButtonWorldChatOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.worldChatUI.SetToPageShowState();
    }

    /// <summary>
    /// 自己的信息: 换头像、改名、设置、排行榜
    /// </summary>
    public void ButtonPlayerInfoOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.playerInfoUI.EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType.mine, Player.UID, PKType.FromRank);
    }

    public void ButtonMailOnClick()
    {
        OpenPage(UISystem.Instance.mailUI);
    }

    /// <summary>
    /// 世界地图: 按州显示, 并取领地战的数据
    /// </summary>
    public void ButtonWorldMapOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Does nothing when the world map is already the current page.
        if (UISystem.CurrentPage != UISystem.Instance.worldMapUI)
        {
            UISystem.Instance.worldMapUI.EnterFromStateMap(true);
        }
    }

    #region 竞技场、商人特卖、神秘商店
    public void ButtonTournamentOnClick()
    {
        OpenPage(UISystem.Instance.tournamentUI);
    }

    public void ButtonExclusiveShopOnClick()
    {
        OpenPage(UISystem.Instance.exclusiveShopUI);
    }

    public void ButtonSecretShopOnClick()
    {
        OpenPage(UISystem.Instance.secretShopUI);
    }

    /// <summary>
    /// 神秘商店出现后的一段时间内显示它的按钮
    /// </summary>
    private void UpdateSecretShopButton()
    {
        // The button shows for SECRET_SHOP_SHOW_HOURS after the shop appeared; 2 hours gives a
        // 7,200,000 ms window. A show time of 0 keeps it hidden. Changing the button only when its
        // state differs avoids a grid relayout every second.
        long shownMs = GameSystem.GetCurrentServerTimeLong() - Player.LastSecretShopShowTime;
        bool show = Player.LastSecretShopShowTime > 0 && shownMs < Constant.SECRET_SHOP_SHOW_HOURS * 3600 * 1000L;
        if (secretShopButton.activeSelf != show)
        {
            secretShopButton.SetActive(show);
            activityButtonGrid.repositionNow = true;
        }
    }
    #endregion

    public void ButtonHeroPayOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.rechargeActivityUI.ShowPage();
    }

    public void ButtonOpTotalPayOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.rechargeActivity2UI.ShowOpTotalPayPage();
    }

    public void ButtonDailyRechargeOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.rechargeActivity2UI.ShowDailyRechargePage();
    }

    /// <summary>
    /// 盗贼/盗贼首领: 进入讨伐盗贼
    /// </summary>
    public void ButtonAttackRobberOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // The robber page opens only if popping back to the main page succeeds.
        if (UISystem.PopPageStopAt(UISystem.Instance.mainUI))
        {
            UISystem.Instance.armyGroupUI.ShowPage(true, false);
            UISystem.Instance.armyGroupUI.ButtonAttackRobberOnClick();
        }
    }

    /// <summary>
    /// 逛街: 消耗体力随机触发事件(资源、商店、盗贼)
    /// </summary>
    public void ButtonStrollOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // A second tap while a request is pending is ignored.
        if (isStrolling)
        {
            return;
        }
        isStrolling = true;
        autoTigerMachine.SetActive(true);
        strollResultLabel.text = string.Empty;
        NetworkManager.RandomEvent(RandomEventFinish);
    }

    public void ButtonBuyStrollCountOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        NetworkManager.BuyStrollCount(BuyStrollCountFinish);
    }

    public void CloseAutoTigerMachineOnClick()
    {
        isStrolling = false;
        autoTigerMachine.SetActive(false);
    }

    private void OpenPage(BaseUI page)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Plays the click sound and does not reopen the page that is already current.
        if (UISystem.CurrentPage != page)
        {
            page.SetPageVisible(true, 0, 0);
        }
    }

    private void RandomEventFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("RandomEventFinish --------------- with code:{0} data:{1}", code, data));
        // On failure the machine panel closes, which also clears isStrolling.
        if (NetworkManager.CODE_OK != code)
        {
            CloseAutoTigerMachineOnClick();
            return;
        }
        if (data.ContainsKey("ap"))
        {
            Player.APFloat = Convert.ToSingle(data["ap"]);
        }
        // Uses the server's stroll count when the reply has one, otherwise adds one locally.
        Player.StrollCount = data.ContainsKey("strollTimes") ? Convert.ToInt32(data["strollTimes"]) : Player.StrollCount + 1;

        // With no eventID, the text key becomes "random_event_0".
        int eventId = data.ContainsKey("eventID") ? Convert.ToInt32(data["eventID"]) : 0;
        strollResultLabel.text = LocalizationTool.GetText("random_event_" + eventId);
        // The outcomes are exclusive and checked in this order: reward, shop, robber. After a
        // reward the machine stays open showing the result; a shop or robber outcome closes it
        // first.
        if (data.ContainsKey("reward"))
        {
            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"),
                ItemHelper.ReceiveItems(data["reward"] as JsonObject, true, true));
        }
        else if (data.ContainsKey("shop"))
        {
            CloseAutoTigerMachineOnClick();
            UISystem.Instance.marketUI.EnterMeFromMarket(MarketType.Normal);
            // 随机商店的货架(市场的普通货架), 同时神秘商店出现
            UISystem.Instance.marketUI.ShopDataCallback(data);
            // Update's once-per-second check also picks up this new show time for the secret shop
            // button.
            Player.LastSecretShopShowTime = Convert.ToInt64(data["mysticShopTime"]);
        }
        else if (data.ContainsKey("robber"))
        {
            CloseAutoTigerMachineOnClick();
            UISystem.Instance.preBattleUI.RobberDataDirty = true;
            UISystem.Instance.preBattleUI.MeetRobberInRandomEvent();
            // Goes through the setter, so the robber buttons refresh with the new count.
            RobberCount = robberCount + 1;
        }
        // Cleared on every successful path, including the reward path where the panel stays open,
        // so the next stroll is allowed.
        isStrolling = false;
    }

    private void BuyStrollCountFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("BuyStrollCountFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            if (data.ContainsKey("diamond"))
            {
                // Diamonds are optional in the reply, but strollTimes is read unconditionally on
                // success.
                Player.YuanBao = Convert.ToInt32(data["diamond"]);
            }
            Player.StrollCount = Convert.ToInt32(data["strollTimes"]);
        }
    }
    #endregion
}
