/*
 * Shows one purchasable gift bag, or a month-card page with two card tiers, chosen by RechargeId,
 * and routes its buy and claim clicks to payment or claim requests. Init must run first, because
 * it loads the item prefab and the second-tier recharge data that the refresh and buy code read.
 * SetPageVisible(true) resolves the recharge data through CurrentGift. For the month card it loads
 * a sprite atlas from an asset bundle and shows the page only in AfterLoadAtlas; other bags are
 * shown and refreshed at once. Reward items on both grids are pooled through one list and one
 * queue. Server callbacks update Player state and then RefreshConfirmButton redraws the red, gray
 * and buy buttons; leaving the UI queue unloads the atlas.
 */
using System.Collections.Generic;
using GOLib;
using GOLib.ExtendType;

using SLGSanGuo.DataClass;
using SimpleJson;
using UnityEngine;

public class GiftBagUI : BaseUI,IDynamicUIRes 
{
    //  礼品包
    public GameObject giftBagPage;
    public GameObject monthCardPage;

    /// <summary>
    /// These sprites get the bundle's atlas in BundleRequestFinished and lose it again in
    /// UnLoadAtlas through SetSpriteAtlas.
    /// </summary>
    public UISprite[] atlasSprites;
    public UILabel    titleLabel;
    public UILabel    titleLabelMonthCard;
    public UILabel    titleLabelMonthCard2;
    public UILabel    priceLabel;
    public UILabel    priceLabelMonthCard;
    public UILabel    priceLabelMonthCard2;
    public UIGrid     itemList;
    public UIGrid     monthCard2ItemList;
    public GameObject buyObj;
    public GameObject redButton;
    public GameObject grayButton;
    public UILabel    buyLabel;
    public UILabel    gainLabel;
    public GameObject buyObjMonthCard;
    public GameObject redButtonMonthCard;
    public GameObject grayButtonMonthCard;
    public UILabel    buyLabelMonthCard;
    public UILabel    gainLabelMonthCard;
    public GameObject buyObjMonthCard2;
    public GameObject redButtonMonthCard2;
    public GameObject grayButtonMonthCard2;
    public UILabel    buyLabelMonthCard2;
    public UILabel    gainLabelMonthCard2;
    public UILabel    monthCardDaysLabel;
    public UILabel    monthCardDaysLabel2;
    public Transform  recycle;

    /// <summary>
    /// Items from both itemList and monthCard2ItemList are tracked here, so one
    /// RemoveAllGiftBagItems call recycles the items of both grids.
    /// </summary>
    private List<GiftBagItem> giftBagItemList = new List<GiftBagItem>(4);//  当前界面上的礼品包item
    private Queue<GiftBagItem> recycledGiftBagItemQueue = new Queue<GiftBagItem>(4); // 自己构建的回收队列

    int rechargeId;
    NewRechargeData rechargeData;
    /// <summary>
    /// Second month-card tier, loaded once in Init; its price, rewards and days are only shown when
    /// the first month card is the current recharge.
    /// </summary>
    NewRechargeData rechargeDataMonthCard2;

    GiftData giftData;

    GameObject giftDataItemPrefab;

    /// <summary>
    /// These three fields cache the last SetPageVisible arguments so AfterLoadAtlas, which may run
    /// later from the bundle callback, can pass the same values to the base class.
    /// </summary>
    private bool visible;           // 记录当前界面是否可用
    private int popStackCount;      // 记录界面关闭是出栈堆的缓存个数
    private int changeVisibleCount; // 记录界面内部计数器的切换次数

    /// <summary>
    /// Stays null until a bundle load returns one; LoadAtlas skips loading while it is non-null.
    /// </summary>
    AssetBundle assetBundle;
    UIAtlas activityAtlas;

    public AssetBundle AssetBundle
    {
        get
        {
            return assetBundle;
        }
        set
        {
            assetBundle = value;
        }
    }

    public UISprite[] Sprites
    {
        get{ return atlasSprites; }
    }
    public int RechargeId
    {
        get{ return rechargeId; }
        set{ rechargeId = value; }
    }

    /// <summary>
    /// Registers this instance with UISystem, starts hidden, and hooks the quit-queue event so the
    /// atlas bundle is released when the UI leaves the queue.
    /// </summary>
    void Start () 
    {
        UISystem.Instance.giftBagUI = this;
        this.pageGameObject.SetActive (false);
        this.Event_QuitQueue +=HandleThisQuitQueue ;
    }
	
	void Update () 
    {
	}

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        this.visible = visible;
        this.popStackCount = popStackCount;
        this.changeVisibleCount = changeVisibleCount;

        if(visible)
        {
            CurrentGift();
            // rechargeData is non-null here because CurrentGift has just assigned it.
            if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID)
            {
                // The month-card page is not shown yet; AfterLoadAtlas shows and refreshes it once
                // the atlas is ready, which is immediate if the bundle is already held.
                LoadAtlas(false);
            }else
            {
                base.SetPageVisible(visible, popStackCount, changeVisibleCount);
                RefreshGiftData();
            }
        }else
        {
            base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        }

        
    }

    /// <summary>
    /// Finishes a deferred show with the cached arguments, then fills the page.
    /// </summary>
    void AfterLoadAtlas()
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        RefreshGiftData();
    }

    public void Init()
    {
        // The null checks make the prefab and second-tier loads happen only on the first call; the
        // labels and event subscriptions are set on every call.
        if (null == giftDataItemPrefab)
        {
            giftDataItemPrefab = Resources.Load("Prefab/GiftBagItem") as GameObject;
        }
        

        if (null == rechargeDataMonthCard2)
        {
            rechargeDataMonthCard2 = DataManager.GetNewRechargeData(Constant.MONTH_CARD_RECHARGE_ID2);
        }

        buyLabel.text = LocalizationTool.GetText("buy");
        buyLabelMonthCard.text = LocalizationTool.GetText("buy");
        buyLabelMonthCard2.text = LocalizationTool.GetText("buy");

        // The handlers below update the day labels whenever Player reports new remaining days,
        // without a full refresh.
        Player.Instance.Event_MonthCardDaysChanged += MonthCardDaysChanged;
        Player.Instance.Event_SuperMonthCardDaysChanged += SuperMonthCardDaysChanged;
    }

    // 直接取当前的礼包
    public void CurrentGift()
    {
        // Recharge data is fetched again only when it is missing or RechargeId has changed; the
        // gift data is re-read from rechargeData.Gifts on every call. For example, when RechargeId
        // equals MONTH_CARD_RECHARGE_ID, the month-card page is shown and the gift-bag page is
        // hidden.
        if (rechargeData == null || rechargeData.ID != RechargeId)
        {
            rechargeData = DataManager.GetNewRechargeData(RechargeId);
        }
        giftData = DataManager.GetGiftData(rechargeData.Gifts);

        if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID)
        {
            monthCardPage.SetActive(true);
            giftBagPage.SetActive(false);
        }else
        {
            monthCardPage.SetActive(false);
            giftBagPage.SetActive(true);
        }
    }
    // 刷新当前界面礼包
    public void RefreshGiftData()
    {
        // Items are recycled before any are added, so repeated refreshes reuse the same objects
        // instead of piling new ones onto the grids.
        CurrentGift();
        
        RemoveAllGiftBagItems();

        if (NetworkManager.channel == "a-lormevel"){
            // The month-card page shows the prices of both tiers; any other recharge only fills
            // priceLabel.
            if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID)
            {
                priceLabelMonthCard.text =  rechargeData.PriceName;
                priceLabelMonthCard2.text = rechargeDataMonthCard2.PriceName;
            }else
            {
                priceLabel.text =  rechargeData.PriceName;
            } 
        }
        else if (NetworkManager.channel.Contains("lormevel-"))
        {
            if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID)
            {
                priceLabelMonthCard.text =  rechargeData.PriceName;
                priceLabelMonthCard2.text = rechargeDataMonthCard2.PriceName;
            }else
            {
                priceLabel.text =  rechargeData.PriceName;
            }
        }else
        {
            if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID)
            {
                priceLabelMonthCard.text =  rechargeData.PriceName;
                priceLabelMonthCard2.text = rechargeDataMonthCard2.PriceName;
            }else
            {
                priceLabel.text =  rechargeData.PriceName;
            }
        }

        // When no gift data is found, the title and the main grid are left empty, but the
        // second-tier rewards and button states are still refreshed.
        if(null != giftData)
        {
            titleLabel.text = LocalizationTool.GetText(string.Format("gift_name_{0}",giftData.ID));

            // Each reward pair holds the item type in d1; d2.d1 and d2.d2 are passed as the first
            // and third arguments of GiftBagItem.Init.
            foreach (Pair<int, Pair<int, int>> item in giftData.RewardList)
            {
                GiftBagItem giftBagItem = AddGiftItem(itemList);
                giftBagItem.Init(item.d2.d1, (ItemType)item.d1, item.d2.d2);
                giftBagItemList.Add(giftBagItem);
            }
            // Reposition lays the grid out again after children were added or moved in.
            itemList.Reposition();
        }


        // The second tier's rewards come from its DailyGiftID, not from its Gifts field, and go
        // into their own grid.
        if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID)
        {
            GiftData giftData1 = DataManager.GetGiftData(rechargeDataMonthCard2.DailyGiftID);
            foreach (Pair<int, Pair<int, int>> item in giftData1.RewardList)
            {
                GiftBagItem giftBagItem = AddGiftItem(monthCard2ItemList);
                giftBagItem.Init(item.d2.d1, (ItemType)item.d1, item.d2.d2);
                giftBagItemList.Add(giftBagItem);
            }
            monthCard2ItemList.Reposition();
        }
        

        // Runs before the month-card labels are set, so the button state does not depend on those
        // labels.
        RefreshConfirmButton();

        if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID)
        {
            titleLabelMonthCard.text = LocalizationTool.GetText("month_card");
            titleLabelMonthCard2.text = LocalizationTool.GetText("month_card2");
            // Both tiers use the same month_card_days format string, filled with their own
            // remaining day counts.
            monthCardDaysLabel.text = string.Format(LocalizationTool.GetText("month_card_days"), Player.MonthCardDays);
            monthCardDaysLabel2.text = string.Format(LocalizationTool.GetText("month_card_days"), Player.SuperMonthCardDays);
        }
    }

    /// <summary>
    /// 添加礼品item
    /// </summary>
    /// <returns></returns>
    public GiftBagItem AddGiftItem(UIGrid pGrid)
    {
        // A pooled item is moved under the target grid; a new one is only instantiated from the
        // prefab when the pool is empty.
        GiftBagItem giftBagItem = null;

        // 优先使用回收的礼品
        if (recycledGiftBagItemQueue.Count > 0)
        {
            giftBagItem = recycledGiftBagItemQueue.Dequeue();
            giftBagItem.transform.parent = pGrid.transform;
        }
        else
        {
            GameObject obj1 = NGUITools.AddChild(pGrid.gameObject, giftDataItemPrefab);
            giftBagItem = obj1.GetComponent<GiftBagItem>();
        }
        // 因为NGUI解决缩放问题
        giftBagItem.transform.localScale = new Vector3(1f, 1f, 1f);

        // Setting transform.parent keeps the world scale, so without resetting localScale a reused
        // item could take on the wrong size under its new grid.
        return giftBagItem;
    }
    /// <summary>
    /// 删除所有的礼品item
    /// </summary>
    public void RemoveAllGiftBagItems()
    {
        // Items are neither destroyed nor deactivated; they are moved under recycle, out of the
        // grids, and queued for AddGiftItem.
        foreach (GiftBagItem giftBagItem in giftBagItemList)
        {
            recycledGiftBagItemQueue.Enqueue(giftBagItem);
            giftBagItem.transform.parent = recycle;
        }
        giftBagItemList.Clear();
    }

    /// <summary>
    /// 购买点击事件
    /// </summary>
    public void BuyOnClick()
    {
        // A key in PayGiftIds means the bag has been bought: false means its reward is still
        // unclaimed, so a claim request is sent, and true means nothing happens. Without a key, a
        // payment is started instead.
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);        
        if (Player.PayGiftIds.ContainsKey(rechargeData.ID))
        {
            if (!Player.PayGiftIds[rechargeData.ID])
                NetworkManager.PayGiftRecv(rechargeData.ID, PayGiftRecvFinish);
        }
        else
        {
            // payRechargeId is set before PayStart so PayStartFinish knows which recharge data the
            // order belongs to.
            payRechargeId = rechargeData.ID;
            NetworkManager.Instance.PayStart(rechargeData.Price, rechargeData.ID, PayStartFinish);
        }
    }

    /// <summary>
    /// If the first month card is owned (days above zero), a click claims today's reward or, if it
    /// was already claimed, shows a notice; otherwise it starts the purchase of the first tier.
    /// </summary>
    public void BuyMonthCardOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID && Player.MonthCardDays > 0)
        {
            if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID)
            {
                if (Player.MonthCardRecv)
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("has_gain"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
                }else
                {
                    NetworkManager.MonthCardRecv(MonthCardRecvFinish);
                }
            }
        }else
        {
            payRechargeId = rechargeData.ID;
            NetworkManager.Instance.PayStart(rechargeData.Price, rechargeData.ID, PayStartFinish);
        }
    }

    /// <summary>
    /// Same flow as the first tier, but it uses the second tier's days and claim flag, and the
    /// payment uses rechargeDataMonthCard2's price and ID.
    /// </summary>
    public void BuyMonthCard2OnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID && Player.SuperMonthCardDays > 0)
        {
            if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID)
            {
                if (Player.SuperMonthCardRecv)
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("has_gain"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
                }else
                {
                    NetworkManager.SuperMonthCardRecv(SuperMonthCardRecvFinish);
                }
            }
        }else
        {
            payRechargeId = rechargeDataMonthCard2.ID;
            NetworkManager.Instance.PayStart(rechargeDataMonthCard2.Price, rechargeDataMonthCard2.ID, PayStartFinish);
        }
    }

    /// <summary>
    /// Static, so it holds the recharge id of the latest payment start; PayStartFinish uses it to
    /// pick the second tier's data over rechargeData.
    /// </summary>
    static int payRechargeId = 0;
    /// <summary>
    /// On CODE_OK this reads the order name from orderGo and the optional agame_pay_notify value,
    /// which defaults to empty, then hands the player UID, recharge name, price and these strings
    /// to the Android SDK pay call. Any other code is only logged.
    /// </summary>
    void PayStartFinish(JsonObject data)
    {
        int code = System.Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("PayStartFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            NewRechargeData newRechargeData = rechargeData;
            if (payRechargeId == Constant.MONTH_CARD_RECHARGE_ID2)
            {
                newRechargeData = rechargeDataMonthCard2;
            }

            string rechargeName = data["orderGo"].ToString();
            string agamePayNotify = string.Empty;
            if (data.ContainsKey("agame_pay_notify"))
            {
                agamePayNotify = data["agame_pay_notify"].ToString();
            }

            if (NetworkManager.channel.Contains("lormevel-"))
            {
                int uid = Player.UID;
                AndroidInterfaces.CallSdkPay(uid.ToString(),
                                newRechargeData.Name,
                                newRechargeData.Price,
                                rechargeName,
                                agamePayNotify);
            }else
            {
                AndroidInterfaces.CallSdkPay(Player.UID.ToString(),
                                newRechargeData.Name,
                                newRechargeData.Price,
                                rechargeName,
                                agamePayNotify);
            }
            
        }
    }

    // 支付成功
    public void PaySuccessFinish(JsonObject data)
    {
        // The paid id is read from detail.payid. A gift-bag id is recorded as false, meaning
        // bought but not claimed, so RefreshConfirmButton switches that bag to its claim state; an
        // id already present is not added again.
        int code = System.Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("PaySuccessFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            JsonObject detailData = data["detail"] as JsonObject;
            int rechageId = System.Convert.ToInt32(detailData["payid"]);
            if (Player.IsGiftBagRechargeId(rechageId) && !Player.PayGiftIds.ContainsKey(rechageId))
            {
                Player.PayGiftIds.Add(rechageId, false); // 加入列表
            }

            RefreshConfirmButton();
        }
    }

    /// <summary>
    /// 领取月卡奖励回调
    /// </summary>
    /// <param name="data"></param>
    void MonthCardRecvFinish(JsonObject data)
    {
        // On success the diamonds from the reply are added to YuanBao. The page closes when the
        // second tier is already claimed or not owned, since nothing is left to claim there.
        int code = System.Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("MonthCardRecvFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            Player.YuanBao += System.Convert.ToInt32(data["diamond"]);
            if (Player.SuperMonthCardRecv || Player.SuperMonthCardDays <= 0)
            {
                SetPageVisible(false);
            }
            UISystem.ShowDialog(string.Format(LocalizationTool.GetText("gain_month_card_diamond"), System.Convert.ToInt32(data["diamond"])),
                string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
            // The claim flag is set after the dialog is shown, but before the city dot and buttons
            // are redrawn, so they read the claimed state.
            Player.MonthCardRecv = true;
            UISystem.Instance.cityUI.UpdateMonthCardDot();
            RefreshConfirmButton();
        }
    }

    /// <summary>
    /// Mirrors MonthCardRecvFinish for the second tier, except that the reward comes as items under
    /// reward and is shown in a reward dialog instead of being added as diamonds.
    /// </summary>
    void SuperMonthCardRecvFinish(JsonObject data)
    {
        int code = System.Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("SuperMonthCardRecvFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            if (Player.MonthCardRecv || Player.MonthCardDays <= 0)
            {
                SetPageVisible(false);
            }
            Player.SuperMonthCardRecv = true;
            UISystem.Instance.cityUI.UpdateMonthCardDot();
            JsonObject rewardObj = data["reward"] as JsonObject;

            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"), ItemHelper.ReceiveItems(rewardObj, false, false), false, string.Empty, null, null);
            RefreshConfirmButton();
        }
    }

    /// <summary>
    /// 领取礼包奖励回调
    /// </summary>
    /// <param name="data"></param>
    void PayGiftRecvFinish(JsonObject data)
    {
        // On success the bag is marked claimed (true), so BuyOnClick will not send another claim.
        // Rewards are granted and a dialog is shown; the hero-to-soul conversion tip from the
        // reward result runs in the dialog's second callback. The page closes in every success
        // case.
        int code = System.Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("PayGiftRecvFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            Player.PayGiftIds[rechargeData.ID] = true;
            if (data.ContainsKey("reward"))
            {
                JsonObject rewardDataObject = data["reward"] as JsonObject;
                RewardDataObject rewardResult = ItemHelper.ReceiveItems(rewardDataObject, false, false);
                UISystem.ShowDialog(LocalizationTool.GetText("receive_gift_success"), string.Empty, ConfirmStyle.NoButton, XiaoChanStyle.auto, null, () =>
                    {
                        UISystem.Instance.rewardDlg.ShowHeroConvertToHeroSoulTip(rewardResult.convertedHeroSoulList);
                    }, string.Empty, string.Empty, true);
            }
            if (Player.IsGiftBagRechargeId(rechargeData.ID))
                UISystem.Instance.cityUI.CheckGiftBagButton();

            SetPageVisible(false);
        }
    }

    /// <summary>
    /// 返回主城的事件
    /// </summary>
    public void BlackOnClick()
    {
        // Plays the button sound, then hides the page.
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }

    //刷新确认按钮状态
    public void RefreshConfirmButton()
    {
        // Nothing is drawn until rechargeData has been resolved by CurrentGift.
        if (rechargeData == null)
            return;

        // A bought but unclaimed gift bag hides the buy object and shows a red claim button.
        if (Player.PayGiftIds.ContainsKey(rechargeData.ID) && !Player.PayGiftIds[rechargeData.ID] && rechargeData.ID != Constant.MONTH_CARD_RECHARGE_ID)
        {
            buyObj.SetActive(false);
            redButton.SetActive(true);
            grayButton.SetActive(false);
            gainLabel.gameObject.SetActive(true);
            gainLabel.text = LocalizationTool.GetText("gain");
        }
        else
        {
            // Every red button starts active and every gray one inactive; each month-card tier
            // then grays its button only if it is owned and already claimed today.
            redButton.SetActive(true);
            redButtonMonthCard.SetActive(true);
            redButtonMonthCard2.SetActive(true);
            grayButton.SetActive(false);
            grayButtonMonthCard.SetActive(false);
            grayButtonMonthCard2.SetActive(false);
            if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID)
            {
                // Example: MonthCardDays 5 with MonthCardRecv true hides the buy object, shows the
                // gain label and swaps the red button for the gray one; MonthCardDays 0 shows the
                // buy object instead.
                if (Player.MonthCardDays > 0)
                {
                    buyObjMonthCard.SetActive(false);
                    gainLabelMonthCard.gameObject.SetActive(true);
                    gainLabelMonthCard.text = LocalizationTool.GetText("gain");
                    if (Player.MonthCardRecv)
                    {
                        redButtonMonthCard.SetActive(false);
                        grayButtonMonthCard.SetActive(true);
                    }
                }else
                {
                    gainLabelMonthCard.text = LocalizationTool.GetText("buy");
                    buyObjMonthCard.SetActive(true);
                    gainLabelMonthCard.gameObject.SetActive(false);
                }

                if (Player.SuperMonthCardDays > 0)
                {
                    buyObjMonthCard2.SetActive(false);
                    gainLabelMonthCard2.gameObject.SetActive(true);
                    gainLabelMonthCard2.text = LocalizationTool.GetText("gain");
                    if (Player.SuperMonthCardRecv)
                    {
                        redButtonMonthCard2.SetActive(false);
                        grayButtonMonthCard2.SetActive(true);
                    }
                }else
                {
                    gainLabelMonthCard2.text = LocalizationTool.GetText("buy");
                    buyObjMonthCard2.SetActive(true);
                    gainLabelMonthCard2.gameObject.SetActive(false);
                }
            }else
            {
                // Gift bags that are not yet bought, or already claimed, land here and show the
                // buy object again.
                buyObj.SetActive(true);
                gainLabel.gameObject.SetActive(false);
            }
        }

        UISystem.Instance.cityUI.UpdateMonthCardDot();
    }

    /// <summary>
    /// Handler subscribed in Init; only the first tier's day label is rewritten.
    /// </summary>
    public void MonthCardDaysChanged()
    {
        monthCardDaysLabel.text = string.Format(LocalizationTool.GetText("month_card_days"), Player.MonthCardDays);
    }

    /// <summary>
    /// Handler subscribed in Init; only the second tier's day label is rewritten.
    /// </summary>
    public void SuperMonthCardDaysChanged()
    {
        monthCardDaysLabel2.text = string.Format(LocalizationTool.GetText("month_card_days"), Player.SuperMonthCardDays);
    }



    /// <summary>
    /// Raised through Event_QuitQueue, hooked in Start; releases the month-card atlas bundle.
    /// </summary>
    void HandleThisQuitQueue(BaseUI cityUI)
    {
        UnLoadAtlas();
    }

    /// <summary>
    /// With no bundle held, the atlas is loaded asynchronously and BundleRequestFinished completes
    /// the show; with a bundle already held, AfterLoadAtlas runs at once.
    /// </summary>
    public void LoadAtlas(bool justLoad = false)
    {
        if(AssetBundle == null)
        {
          ArtResManager.LoadAtlasRes(ArtResManager.LessUsed_Res_Path,BundleRequestFinished,null);
        }else
        {
            AfterLoadAtlas();
        }
    }

    /// <summary>
    /// AfterLoadAtlas runs even when no bundle arrives, so the page is still shown, only with its
    /// sprites left without an atlas.
    /// </summary>
    void BundleRequestFinished(string error, string text, AssetBundle recieveBundle)
    {
        AssetBundle = recieveBundle;
        if (AssetBundle != null)
        {
            // The atlas is the UIAtlas component on the bundle's LessUsed GameObject.
            activityAtlas = (AssetBundle.Load("LessUsed", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
            SetSpriteAtlas(activityAtlas);
        }
        AfterLoadAtlas();
    }

    public void UnLoadAtlas()
    {
        // The sprites drop their atlas before the bundle is unloaded, so no sprite keeps pointing
        // at the unloaded atlas.
        SetSpriteAtlas(null);
        if(AssetBundle != null)
        {
            ArtResManager.UnloadAtlasRes(ArtResManager.LessUsed_Res_Path, AssetBundle, true);
        }
        if(activityAtlas!= null)
        {
            activityAtlas = null;
        }
    }

    /// <summary>
    /// Assigns the same atlas to every sprite in atlasSprites; passing null clears them all.
    /// </summary>
    public void SetSpriteAtlas(UIAtlas atlas)
    {
        foreach (UISprite sprite in Sprites)
        {
            sprite.atlas = atlas;
        }
    }
}
