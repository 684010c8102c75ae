/*
 * Drives the market page, which shows either the normal shop or the medal shop depending on
 * marketType. EnterMeFromMarket picks the mode, shows the page and requests shop data from
 * NetworkManager. Each callback turns the JSON entries into CommonShopData and loads them into the
 * card at the same index. Buying and refreshing also go through network calls, and their callbacks
 * update the cards, local resources and the helper girl's speech. A countdown driven by the
 * game-wide update event tracks the time to the next refresh. A free-refresh flag switches the
 * cost label and the refresh button animation.
 */
using UnityEngine;
using System;
using SimpleJson;
using System.Collections.Generic;

public class MarketUI : BaseUI
{
    /// <summary>
    /// Starts as a no-op so callers can invoke it before Start runs. Start replaces it with a
    /// handler that opens the normal shop only when passed true.
    /// </summary>
    public static Action<bool> JumpToMarket = (flag) => { };
    public UILabel timeLabel;
    public UILabel title;
    public UILabel promptLabel;
    public GirlHelperItem girlHelperItem;
    public UILabel yuanBaoCostLabel;
    public UILabel remainingRefreshCountLabel;

    public GameObject normalObj;
    public GameObject medalObj;

    public List<MarketItem> itemList = new List<MarketItem>(6);
    public List<MarketItem> medalItemList = new List<MarketItem>(6);
    public UILabel totalMedalLabel;

    public UIScale refreshButtonScale;

    /// <summary>
    /// Raised with true when a free refresh becomes available and with false whenever the page is
    /// shown, so listeners can set or clear a notification.
    /// </summary>
    public Action<bool> Event_HasNotified;

    /// <summary>
    /// Seconds left until the next refresh. RenewTimer counts it down and UpdateTimerLabel formats
    /// it.
    /// </summary>
    private float timer;
    /// <summary>
    /// Chooses which card list, labels and network calls the page uses. EnterMeFromMarket sets it
    /// before the page is shown.
    /// </summary>
    private MarketType marketType = MarketType.Normal;
    /// <summary>
    /// 10800 seconds. ShopDataCallback subtracts the time elapsed since the server's shop time from
    /// this value.
    /// </summary>
    public float RefreshInterval { get; set; } = 3 * 60 * 60; // 3 hours

    private bool canRefresh;

    /// <summary>
    /// Setting this also redraws the cost label, so it reads 0 while a free refresh is pending.
    /// </summary>
    public bool IsFreeToRefresh
    {
        get { return isFreeToRefresh; }
        set { isFreeToRefresh = value; UpdateYuanBaoCostLabel(); }
    }

    /// <summary>
    /// The card from the latest BuyItem call. The buy callbacks read its price and mark it sold, so
    /// it must be set before the response arrives.
    /// </summary>
    private MarketItem boughtItem;

    /// <summary>
    /// While true, entering the normal shop fetches fresh data. ShopDataCallback clears it and
    /// ReadyToRefreshShopFreely sets it again.
    /// </summary>
    private bool isReadyToRefreshFreely = true;
    private bool isFreeToRefresh;
    /// <summary>
    /// Once medal data has loaded, entering the medal shop no longer requests it.
    /// </summary>
    private bool medalShopRefreshed = false;

    #region common shop
    List<CommonShopData> mMarketShopDataList = new List<CommonShopData>();
    List<CommonShopData> mMedalShopDataList = new List<CommonShopData>();
    #endregion

    void Start()
    {
        // Registers this page so other code, including RefreshRandomShopItemsFreely, reaches it
        // through UISystem.
        UISystem.Instance.marketUI = this;

        pageGameObject.SetActive(false);
        for (int i = 0; i < itemList.Count; i++)
        {
        }

        // Assigned with =, so this handler replaces anything already on Event_Update. RenewTimer
        // itself does not check whether the page is visible.
        GameSystem.Instance.Event_Update = new Action(RenewTimer);

        JumpToMarket = (flag) =>
        {
            if (flag)
            {
                EnterMeFromMarket();
            }
        };

        // Both panels start hidden, and EnterMeFromMarket enables the one that matches the chosen
        // type.
        normalObj.SetActive(false);
        medalObj.SetActive(false);
    }

    /// <summary>
    /// Refreshes the medal label.
    /// </summary>
    public void RefreshMedalLabel()
    {
        totalMedalLabel.text = $"{GameSystem.Resources[ResourceId.Medal].ResourceCount}";
    }

    void Update()
    {
        if (IsVisible)
        {
        }
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            // Only the list for the current type is reset, so marketType must already be set when
            // this runs.
            if (marketType == MarketType.Normal)
            {
                for (int i = 0; i < itemList.Count; i++)
                {
                    itemList[i].ResetAnimation();
                }
            }
            else if (marketType == MarketType.Medal)
            {
                for (int i = 0; i < medalItemList.Count; i++)
                {
                    medalItemList[i].ResetAnimation();
                }
            }

            RefreshMedalLabel();
            UpdateYuanBaoCostLabel();
            // Showing the page counts as seeing the notification, so listeners clear it.
            Event_HasNotified?.Invoke(false);
        }
    }

    /// <summary>
    /// Enters me from market.
    /// </summary>
    public void EnterMeFromMarket(MarketType type = MarketType.Normal)
    {
        UISystem.Instance.mainUI.ButtonCityOnClick();

        marketType = type;

        // The type is stored before the page is shown because SetPageVisible resets the animations
        // of the list that matches marketType.
        SetPageVisible(true);

        if (marketType == MarketType.Normal)
        {
            normalObj.SetActive(true);
            medalObj.SetActive(false);
            title.text = TextManager.GetText("market");
            promptLabel.text = TextManager.GetText("shop_refresh_time_info");
            // Data is fetched only when a refresh is due. Otherwise the cards keep what they last
            // showed.
            if (isReadyToRefreshFreely)
            {
                NetworkManager.ShopData(ShopDataCallback);
            }
        }
        else if (marketType == MarketType.Medal)
        {
            normalObj.SetActive(false);
            medalObj.SetActive(true);
            title.text = TextManager.GetText("medal_shop");
            promptLabel.text = TextManager.GetText("medal_shop_prompt");
            if (!medalShopRefreshed)
            {
                NetworkManager.MedalShopData(MedalShopDataCallback);
            }
        }
        // Runs after marketType is set, so the remaining-count label appears only for the normal
        // shop.
        UpdateMarketRefreshRemainingCount();
    }

    /// <summary>
    /// Enters me from random event.
    /// </summary>
    public void EnterMeFromRandomEvent()
    {
        SetPageVisible(true);
        title.text = "随机商店";
    }

    public void ReadyToRefreshShopFreely(bool hasCut = false)
    {
        // No request is sent here. The next entry to the normal shop reloads its data.
        isReadyToRefreshFreely = true;
        Event_HasNotified?.Invoke(true);
    }

    public void Init()
    {
        var resource = GameSystem.Resources[ResourceId.Diamond];
        // Redraws the cost label whenever the diamond count changes, so its color follows
        // affordability.
        resource.Event_CountChanged += UpdateYuanBaoCostLabel;
        Player.Instance.Event_MarketRefreshRemainingCountChanged += UpdateMarketRefreshRemainingCount;
        UpdateMarketRefreshRemainingCount();
    }

    /// <summary>
    /// Checks run in order. Clicks are ignored while any card in the current list is still
    /// animating. A pending free refresh is used first. Otherwise a paid refresh needs enough
    /// diamonds and, for the normal shop only, a used count below the VIP limit. Example: with
    /// ShopRefreshPlus 5 and MarketRefreshCount 5, a player with enough diamonds gets the
    /// no-refresh-count dialog.
    /// </summary>
    public void RefreshButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (marketType == MarketType.Normal)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                if (itemList[i].IsAnimationPlaying)
                {
                    return;
                }
            }
        }
        else
        {
            for (int i = 0; i < medalItemList.Count; i++)
            {
                if (medalItemList[i].IsAnimationPlaying)
                {
                    return;
                }
            }
        }
        if (IsFreeToRefresh)
        {
            // The free flag is cleared before the request, so the cost label switches back to the
            // paid price at once.
            refreshButtonScale.StopScale();
            IsFreeToRefresh = false;
            RefreshRandomShopItemsByMoney();
            return;
        }
        if (GameSystem.Resources[ResourceId.Diamond].ResourceCount >= Constant.YUAN_BAO_COST_OF_REFRESH_SHOP)
        {
            if ((marketType == MarketType.Normal && Player.MarketRefreshCount < DataManager.GetVipData(Player.Vip).ShopRefreshPlus) || marketType == MarketType.Medal)
            {
                RefreshRandomShopItemsByMoney();
                return;
            }
        }
        // Lack of diamonds is reported before the refresh-count limit, so a player short of both
        // sees only the diamond dialog.
        if (GameSystem.Resources[ResourceId.Diamond].ResourceCount < Constant.YUAN_BAO_COST_OF_REFRESH_SHOP)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"), string.Empty, true);
        }
        else if (marketType == MarketType.Normal && Player.MarketRefreshCount >= DataManager.GetVipData(Player.Vip).ShopRefreshPlus)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("no_market_refresh_count"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"), string.Empty, true);
        }
    }

    /// <summary>
    /// Sends the refresh request for the current type. The diamond total is synced from the server
    /// in the matching callback.
    /// </summary>
    public void RefreshRandomShopItemsByMoney()
    {
        if (marketType == MarketType.Normal)
        {
            NetworkManager.ShopRefresh(ShopRefreshCallback);
        }
        else if (marketType == MarketType.Medal)
        {
            NetworkManager.MedalShopRefresh(MedalShopRefreshCallback);
        }
    }

    /// <summary>
    /// Only flags the shop for reloading, through the page registered on UISystem. No request is
    /// sent.
    /// </summary>
    public void RefreshRandomShopItemsFreely()
    {
        UISystem.Instance.marketUI.ReadyToRefreshShopFreely();
    }

    public void BuyItem(MarketItem whichItem)
    {
        // Stored before the request because both buy callbacks read boughtItem. The card's index,
        // item id and selling amount identify the purchase to the server.
        boughtItem = whichItem;
        if (marketType == MarketType.Normal)
        {
            NetworkManager.ShopBuy(whichItem.Index, whichItem.ItemId, Convert.ToInt32(whichItem.SellingResourceAmount), ShopBuyCallback);
        }
        else
        {
            NetworkManager.MedalShopBuy(whichItem.Index, whichItem.ItemId, Convert.ToInt32(whichItem.SellingResourceAmount), MedalShopBuyCallback);
        }
    }

    /// <summary>
    /// Counts down by real frame time. Once the value goes negative it restarts at RefreshInterval
    /// on the next call, so it can read slightly below zero for one update.
    /// </summary>
    public void RenewTimer()
    {
        if (timer < 0)
        {
            timer = RefreshInterval;
        }
        else
        {
            timer -= RealTime.deltaTime;
        }
    }

    /// <summary>
    /// Splits the rounded seconds into fields, and hours are not capped. Example: timer 3725.6
    /// converts to 3726, giving 1 hour, 62 % 60 = 2 minutes and 6 seconds, shown as 01:02:06.
    /// </summary>
    public void UpdateTimerLabel()
    {
        long allSeconds = Convert.ToInt64(timer);
        int hours = Convert.ToInt32(allSeconds / 3600L);
        int minutes = Convert.ToInt32(allSeconds / 60L % 60L);
        int seconds = Convert.ToInt32(allSeconds % 60L);
        timeLabel.text = string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
    }

    public void BlackOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
        // Closing the medal shop reopens the tournament page.
        if (marketType == MarketType.Medal)
        {
            UISystem.Instance.tournamentUI.SetPageVisible(true);
        }
    }

    #region Network

    /// <summary>
    /// Non-OK codes are only logged. Entries go into itemList by their order in the array, not by
    /// their pos field, so the array must not be longer than itemList.
    /// </summary>
    public void ShopDataCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ShopDataCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            var shops = data["shop"] as JsonArray;
            bool hasCut = false;
            int i = 0;
            foreach (JsonObject shop in shops)
            {
                var shopData = new CommonShopData();
                shopData.type = Convert.ToInt32(shop["type"]);
                shopData.pos = Convert.ToInt32(shop["pos"]);
                shopData.rid = Convert.ToInt32(shop["rid"]);
                shopData.num = Convert.ToInt32(shop["num"]);
                shopData.currency = Convert.ToInt32(shop["currency"]);
                shopData.price = Convert.ToInt32(shop["price"]);
                shopData.canBuy = Convert.ToBoolean(shop["canBuy"]);
                shopData.isCut = Convert.ToBoolean(shop["isCut"]);

                mMarketShopDataList.Add(shopData);

                itemList[i].Reset(shopData);
                hasCut |= itemList[i].IsCut;
                ++i;
            }
            long serverTime = Convert.ToInt64(data["shopTime"]);
            // shopTime is divided by 1000 before it is compared with GetCurrentServerTime.
            // Example: an interval of 10800 and 600 seconds elapsed give a timer of 10200, shown
            // as 02:50:00.
            timer = RefreshInterval - Convert.ToSingle(GameSystem.GetCurrentServerTime() - Convert.ToDouble(serverTime) / 1000);
            isReadyToRefreshFreely = false;

            // If every card came back already sold, the next refresh is free and the refresh
            // button starts pulsing.
            bool readyToRefreshShopFreely = true;
            for (int j = 0; j < itemList.Count; j++)
            {
                if (!itemList[j].IsSold)
                {
                    readyToRefreshShopFreely = false;
                    break;
                }
            }
            if (readyToRefreshShopFreely)
            {
                IsFreeToRefresh = true;
                StartFreeRefreshAnimation();
            }
        }
    }

    /// <summary>
    /// On success, either a reward object is granted as items or one resource is set to the total
    /// the server sends. The price is then deducted and the card marked sold.
    /// </summary>
    public void ShopBuyCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ShopBuyCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            if (data.ContainsKey("reward"))
            {
                var reward = data["reward"] as JsonObject;
                ItemHelper.ReceiveItems(reward, true, true);
            }
            else
            {
                var rType = (ResourceId)Convert.ToInt32(data["rid"]);
                var rValue = Convert.ToInt32(data["num"]);
                var resource = GameSystem.Resources[rType];
                int amountBefore = resource.ResourceCount;
                // num is a new total, not a change. Example: 100 before and num 150 shows +50,
                // then sets the count to 150.
                int amountChanged = rValue - amountBefore;
                UISystem.DisplayResourceChanged(resource, amountChanged);
                GameSystem.SetResourceCount(resource.Id, rValue);
            }
            // The price is deducted locally from the bought card's own currency; it is not read
            // back from the server.
            GameSystem.ChangeResourceCount(boughtItem.MoneyResourceId, -boughtItem.MoneyResourceAmount);

            boughtItem.IsSold = true;
            bool readyToRefreshShopFreely = true;
            for (int i = 0; i < itemList.Count; i++)
            {
                if (!itemList[i].IsSold)
                {
                    readyToRefreshShopFreely = false;
                    break;
                }
            }
            // Selling the last card sends a refresh request right away instead of playing the
            // helper's buy line.
            if (readyToRefreshShopFreely)
            {
                RefreshRandomShopItemsByMoney();
            }
            else
            {
                girlHelperItem.Say(WordsType.buy);
            }
        }
    }

    /// <summary>
    /// Replaces the cached entries and every card's contents, then staggers each card's refresh
    /// animation by 0.14 seconds per slot. Slot 3 starts after 0.42 seconds.
    /// </summary>
    public void ShopRefreshCallback(JsonObject data)
    {
        bool hasCut = false;
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ShopRefresh --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            var shops = data["shop"] as JsonArray;

            mMarketShopDataList.Clear();

            int i = 0;
            foreach (JsonObject shop in shops)
            {
                var shopData = new CommonShopData();

                shopData.type = Convert.ToInt32(shop["type"]);
                shopData.pos = Convert.ToInt32(shop["pos"]);
                shopData.rid = Convert.ToInt32(shop["rid"]);
                shopData.num = Convert.ToInt32(shop["num"]);
                shopData.currency = Convert.ToInt32(shop["currency"]);
                shopData.price = Convert.ToInt32(shop["price"]);
                shopData.canBuy = Convert.ToBoolean(shop["canBuy"]);
                shopData.isCut = Convert.ToBoolean(shop["isCut"]);

                mMarketShopDataList.Add(shopData);

                itemList[i].Reset(shopData);

                if (itemList[i].IsCut)
                {
                    hasCut = true;
                }
                itemList[i].RefreshAnimation(i * 0.14f);
                ++i;
            }

            // The server's diamond total and used refresh count overwrite the local values. This
            // is how the refresh's cost and its count limit take effect on the client.
            Player.YuanBao = Convert.ToInt32(data["diamond"]);
            Player.MarketRefreshCount = Convert.ToInt32(data["nShopRefresh"]);
            // The helper speaks the count line when any new card reports IsCut, and the refresh
            // line otherwise.
            if (hasCut)
            {
                girlHelperItem.Say(WordsType.count);
            }
            else
            {
                girlHelperItem.Say(WordsType.refresh);
            }
        }
    }

    #endregion Network

    #region animation

    /// <summary>
    /// When the refresh is free the label shows 0. Otherwise it shows the fixed text 10, in orange
    /// (255, 138, 0) when diamonds cover Constant.YUAN_BAO_COST_OF_REFRESH_SHOP and in red when
    /// they do not.
    /// </summary>
    private void UpdateYuanBaoCostLabel()
    {
        if (IsFreeToRefresh)
        {
            yuanBaoCostLabel.text = "0";
            yuanBaoCostLabel.color = new Color(1.0f, 138.0f / 255.0f, 0);
        }
        else
        {
            yuanBaoCostLabel.text = "10";
            if (GameSystem.Resources[ResourceId.Diamond].ResourceCount >= Constant.YUAN_BAO_COST_OF_REFRESH_SHOP)
                yuanBaoCostLabel.color = new Color(1.0f, 138.0f / 255.0f, 0);
            else
                yuanBaoCostLabel.color = Color.red;
        }
    }

    /// <summary>
    /// Matches the resource-changed event's signature; the argument is ignored.
    /// </summary>
    private void UpdateYuanBaoCostLabel(Resource whichResource)
    {
        UpdateYuanBaoCostLabel();
    }

    private void StartFreeRefreshAnimation()
    {
        refreshButtonScale.StartScale();
    }

    /// <summary>
    /// Remaining refreshes are the VIP level's ShopRefreshPlus minus the refreshes used, so 5 − 2
    /// shows 3. The medal shop has no such limit, so its label is hidden.
    /// </summary>
    private void UpdateMarketRefreshRemainingCount()
    {
        if (marketType == MarketType.Normal)
        {
            remainingRefreshCountLabel.gameObject.SetActive(true);
            remainingRefreshCountLabel.text = string.Format(LocalizationTool.GetText("remaining_market_refresh_times_"), DataManager.GetVipData(Player.Vip).ShopRefreshPlus - Player.MarketRefreshCount);
        }
        else if (marketType == MarketType.Medal)
        {
            remainingRefreshCountLabel.gameObject.SetActive(false);
        }
    }
    #endregion

    #region 贡品商店
    /// <summary>
    /// Handles the medal shop data response.
    /// </summary>
    /// <param name="data">The data.</param>
    public void MedalShopDataCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("MedalShopDataCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            // The medal shop sends its entries under data rather than shop. They fill
            // medalItemList by their order in the array.
            var shops = data["data"] as JsonArray;
            bool hasCut = false;
            int i = 0;
            foreach (JsonObject shop in shops)
            {
                var shopData = new CommonShopData();
                shopData.type = Convert.ToInt32(shop["type"]);
                shopData.pos = Convert.ToInt32(shop["pos"]);
                shopData.rid = Convert.ToInt32(shop["rid"]);
                shopData.num = Convert.ToInt32(shop["num"]);
                shopData.currency = Convert.ToInt32(shop["currency"]);
                shopData.price = Convert.ToInt32(shop["price"]);
                shopData.canBuy = Convert.ToBoolean(shop["canBuy"]);
                shopData.isCut = Convert.ToBoolean(shop["isCut"]);

                mMedalShopDataList.Add(shopData);

                medalItemList[i].Reset(shopData);
                hasCut |= medalItemList[i].IsCut;
                ++i;
            }
            medalShopRefreshed = true;
        }
    }

    /// <summary>
    /// Handles the medal shop buy response.
    /// </summary>
    /// <param name="data">The data.</param>
    public void MedalShopBuyCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("MedalShopBuyCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            var reward = data["reward"] as JsonObject;
            ItemHelper.ReceiveItems(reward, true, true);
            // The price is always taken from the medal resource, whatever the card's currency, and
            // the medal label is redrawn to match.
            GameSystem.ChangeResourceCount(ResourceId.Medal, -boughtItem.MoneyResourceAmount);
            RefreshMedalLabel();

            // Unlike the normal shop, selling every card here does not trigger a refresh.
            boughtItem.IsSold = true;
            girlHelperItem.Say(WordsType.buy);
        }
    }

    /// <summary>
    /// Handles the medal shop refresh response.
    /// </summary>
    /// <param name="data">The data.</param>
    public void MedalShopRefreshCallback(JsonObject data)
    {
        bool hasCut = false;
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ShopRefresh --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            // The cards are refilled and animated with the same 0.14 second per-slot stagger as
            // the normal shop.
            var shops = data["data"] as JsonArray;

            int i = 0;
            foreach (JsonObject shop in shops)
            {
                var shopData = new CommonShopData();

                shopData.type = Convert.ToInt32(shop["type"]);
                shopData.pos = Convert.ToInt32(shop["pos"]);
                shopData.rid = Convert.ToInt32(shop["rid"]);
                shopData.num = Convert.ToInt32(shop["num"]);
                shopData.currency = Convert.ToInt32(shop["currency"]);
                shopData.price = Convert.ToInt32(shop["price"]);
                shopData.canBuy = Convert.ToBoolean(shop["canBuy"]);
                shopData.isCut = Convert.ToBoolean(shop["isCut"]);

                mMedalShopDataList.Add(shopData);

                medalItemList[i].Reset(shopData);

                if (medalItemList[i].IsCut)
                {
                    hasCut = true;
                }
                medalItemList[i].RefreshAnimation(i * 0.14f);
                ++i;
            }

            // Only the diamond total is synced, since the medal shop has no refresh count to
            // update.
            Player.YuanBao = Convert.ToInt32(data["diamond"]);

            if (hasCut)
            {
                girlHelperItem.Say(WordsType.count);
            }
            else
            {
                girlHelperItem.Say(WordsType.refresh);
            }
        }
    }

    /// <summary>
    /// Shows the medal shop help.
    /// </summary>
    public void MedalShopHelpOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_medal"), LocalizationTool.GetText("help_title_medal"));
    }
    #endregion
}
