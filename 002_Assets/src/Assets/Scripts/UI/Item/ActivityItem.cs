/*
 * Renders one row of an activity reward list. The owner sets ActId and ItemId, then assigns the
 * matching typed data property. Its setter calls a Refresh method that fills the title, the
 * progress label and up to four reward slots. That method then calls RefreshFinishState, which
 * reads Activity.ActivityStatus[ActId][ItemId].state to switch the claim button and the badges.
 * ActId and ItemId must therefore be set before the data property. Update polls the online-reward
 * countdown each frame while online reward data is set, and clicks go to Event_OnClick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SLGSanGuo.DataClass;
using GOLib.Tool;

public class ActivityItem : MonoBehaviour
{
    public UISprite[] activityAtlasSprites;
    /// <summary>
    /// Invoked by OnClick with this row; when it is null, a click only plays the sound.
    /// </summary>
    public Action<ActivityItem> Event_OnClick;

    public GameObject blackMask;
    public UILabel titleLabel;
    public UILabel progressLabel;
    /// <summary>
    /// The Refresh methods index slots 0 to 3, so at least four entries are needed, each with a
    /// MailAttachmentItem child.
    /// </summary>
    public GameObject[] rewards;
    public UIButton gainButton;

    public GameObject activeBtn;

    public GameObject inActiveBtn;

    public GameObject hasGain;

    public GameObject hasReached;

    public GameObject promptBG1;

    public UILabel promptLabel1;

    // 当前标签活动类型
    private ActivityId actId;

    // 登陆有奖
    private LoginRewardData loginRewardData;
    // 月签到
    private MonthCheckInData monthCheckInData;
    // 城池升级奖励
    private CityLevelUpRewardData cityLevelUpRewardData;
    // 在线奖励
    private OnlineRewardData onlineRewardData;
    // 成长基金
    private GrowFundData growFundData;
    // 英雄连击
    private HeroLevelRewardData heroLevelRewardData;
    // 每日任务
    private DailyJobData dailyTaskData;
    // 元宝消费
    private YBRewardData ybRewardData;

    /// <summary>
    /// Like the other data fields below, only one of these is expected to be set for a given row,
    /// matching ActId.
    /// </summary>
    private MonthCardGroupPurchaseData monthCardGroupPurchaseData;

    /// <summary>
    /// Must be set before any data property, because the setters immediately run refreshes that
    /// index the status table with it.
    /// </summary>
    private int itemId;

    public UISprite[] DynamicSprites
    {
        get { return activityAtlasSprites; }
    }

    /// <summary>
    /// Selects the status table read by RefreshFinishState and the case handled in RefreshProgress.
    /// </summary>
    public ActivityId ActId
    {
        get { return actId; }
        set { actId = value; }
    }

    /// <summary>
    /// 奖励ID, 对应Activity.ActivityStatus[ActId]的index
    /// </summary>
    public int ItemId
    {
        get { return itemId; }
        set { itemId = value; }
    }

    #region 奖励数据

    /// <summary>
    /// Every data setter follows this pattern: assigning null stores it but skips the refresh, so
    /// the row keeps its last drawn content.
    /// </summary>
    public LoginRewardData LoginRewardData
    {
        get { return loginRewardData; }
        set
        {
            loginRewardData = value;
            if (loginRewardData != null)
            {
                RefreshLoginReward();
            }
        }
    }

    public MonthCheckInData MonthCheckInData
    {
        get { return monthCheckInData; }
        set
        {
            monthCheckInData = value;
            if (monthCheckInData != null)
            {
                RefreshMonthCheckIn();
            }
        }
    }

    public CityLevelUpRewardData CityLevelUpRewardData
    {
        get { return cityLevelUpRewardData; }
        set
        {
            cityLevelUpRewardData = value;
            if (cityLevelUpRewardData != null)
            {
                RefreshCityLevelUpRewardData();
            }
        }
    }

    public OnlineRewardData OnlineRewardData
    {
        get { return onlineRewardData; }
        set
        {
            onlineRewardData = value;
            if (onlineRewardData != null)
            {
                RefreshOnlineRewardData();
            }
        }
    }

    public GrowFundData GrowFundData
    {
        get { return growFundData; }
        set
        {
            growFundData = value;
            if (growFundData != null)
            {
                RefreshGrowFundData();
            }
        }
    }

    public MonthCardGroupPurchaseData MonthCardGroupPurchaseData
    {
        get { return monthCardGroupPurchaseData; }
        set
        {
            monthCardGroupPurchaseData = value;
            if (monthCardGroupPurchaseData != null)
            {
                RefreshMonthCardGroupPurchaseData();
            }
        }
    }

    public HeroLevelRewardData HeroLevelRewardData
    {
        get { return heroLevelRewardData; }
        set
        {
            heroLevelRewardData = value;
            if (heroLevelRewardData != null)
            {
                RefreshHeroLevelUpRewardData();
            }
        }
    }

    public DailyJobData DailyTaskData
    {
        get { return dailyTaskData; }
        set
        {
            dailyTaskData = value;
            if (dailyTaskData != null)
            {
                RefreshDailyTask();
            }
        }
    }

    public YBRewardData YBRewardData
    {
        get { return ybRewardData; }
        set
        {
            ybRewardData = value;
            if (ybRewardData != null)
            {
                RefreshYBReward();
            }
        }
    }

    #endregion

    /// <summary>
    /// Only the online-reward row polls; activeSelf checks this object's own flag, not whether its
    /// parents are active.
    /// </summary>
    public void Update()
    {
        if (gameObject.activeSelf == true && OnlineRewardData != null)
        {
            UpdateOnlineRewardTime();
        }
    }

    /// <summary>
    /// Slot i is shown only when the type list has an entry i with a type above 0, e.g. types [3,
    /// 0] shows slot 0 and hides slots 1 to 3; the id and count lists are read at the same index.
    /// </summary>
    public void RefreshLoginReward()
    {
        titleLabel.text = string.Format(LocalizationTool.GetText("login_day_"), loginRewardData.Day);

        progressLabel.gameObject.SetActive(false);

        for (int i = 0; i < 4; ++i)
        {
            if (i < loginRewardData.RewardTypeList.Count && loginRewardData.RewardTypeList[i] > 0)
            {
                rewards[i].SetActive(true);

                MailAttachmentItem mailAttachItem = rewards[i].GetComponentInChildren<MailAttachmentItem>();
                mailAttachItem.Reset(loginRewardData.RewardIdList[i], (ItemType)loginRewardData.RewardTypeList[i], loginRewardData.RewardCountList[i], true);
            }
            else
            {
                rewards[i].SetActive(false);
            }
        }

        RefreshFinishState();
    }

    /// <summary>
    /// This method is not driven by a data property and does not call RefreshFinishState. The title
    /// ends up as prompt, every entry in types gets a slot with no type filter, and the claim
    /// button is hidden.
    /// </summary>
    public void RefreshOpTotalPayData(int totalMoney, int levelMoney, string prompt, List<int> types, List<int> ids, List<int> nums)
    {
        titleLabel.text = TextManager.GetText("total_pay");

        titleLabel.text = prompt;

        progressLabel.gameObject.SetActive(true);
        progressLabel.text = string.Format("{0}/{1}", totalMoney, levelMoney);

        for (int i = 0; i < 4; ++i)
        {
            if (i < types.Count)
            {
                rewards[i].SetActive(true);
                MailAttachmentItem mailAttachItem = rewards[i].GetComponentInChildren<MailAttachmentItem>();
                mailAttachItem.Reset(ids[i], (ItemType)types[i], nums[i], true);
            }
            else
            {
                rewards[i].SetActive(false);
            }
        }

        gainButton.gameObject.SetActive(false);

        // hasReached is only switched on here, e.g. 500/300 shows it; a reused row keeps it on
        // even if the totals later fall short.
        if (totalMoney >= levelMoney)
        {
            hasReached.SetActive(true);
        }
    }

    /// <summary>
    /// Only slot 0 is used. A VIPDouble above 0 shows the prompt with that value formatted into the
    /// localized template, e.g. 2; otherwise the prompt is hidden.
    /// </summary>
    public void RefreshMonthCheckIn()
    {
        titleLabel.text = string.Format(LocalizationTool.GetText("check_in_day_"), monthCheckInData.Day);

        progressLabel.gameObject.SetActive(false);
        for (int i = 0; i < 4; ++i)
        {
            if (i == 0)
            {
                rewards[i].SetActive(true);

                //检查VIP加倍并提示
                if (monthCheckInData.VIPDouble > 0)
                {
                    promptBG1.SetActive(true);
                    promptLabel1.gameObject.SetActive(true);
                    promptLabel1.text = string.Format(TextManager.GetText("vip_double"), monthCheckInData.VIPDouble);
                }
                else
                {
                    promptBG1.SetActive(false);
                    promptLabel1.gameObject.SetActive(false);
                }

                MailAttachmentItem mailAttachItem = rewards[i].GetComponentInChildren<MailAttachmentItem>();
                mailAttachItem.Reset(monthCheckInData.Reward1, (ItemType)monthCheckInData.Reward1Type, monthCheckInData.Reward1Count, true);
            }
            else
            {
                rewards[i].SetActive(false);
            }
        }

        RefreshFinishState();
    }

    public void RefreshCityLevelUpRewardData()
    {
        titleLabel.text = City.GetCityLevelNameText(cityLevelUpRewardData.Level);

        progressLabel.gameObject.SetActive(false);
        for (int i = 0; i < 4; ++i)
        {
            if (i < cityLevelUpRewardData.RewardTypeList.Count && cityLevelUpRewardData.RewardTypeList[i] > 0)
            {
                rewards[i].SetActive(true);
                MailAttachmentItem mailAttachItem = rewards[i].GetComponentInChildren<MailAttachmentItem>();
                mailAttachItem.Reset(cityLevelUpRewardData.RewardIdList[i], (ItemType)cityLevelUpRewardData.RewardTypeList[i], cityLevelUpRewardData.RewardCountList[i], true);
            }
            else
            {
                rewards[i].SetActive(false);
            }
        }

        RefreshFinishState();
    }

    /// <summary>
    /// This acts only for the row whose reward is currently counting (ID equals Player.OlRwID)
    /// while it is in Wait. An empty time string is treated as the countdown having ended.
    /// </summary>
    public void UpdateOnlineRewardTime()
    {
        if (Activity.ActivityStatus[ActivityId.OnlineReward][ItemId].state == ActivityState.Wait && onlineRewardData.ID == Player.OlRwID)
        {
            string time = UISystem.Instance.cityUI.CurrentOnlineRewardTime();
            if (time != string.Empty)
            {
                progressLabel.gameObject.SetActive(true);
                progressLabel.text = time;
            }
            else
            {
                progressLabel.gameObject.SetActive(false);
                // Writes the shared status table but does not call RefreshFinishState, so the
                // button visuals change only on the next refresh.
                Activity.ActivityStatus[ActivityId.OnlineReward][ItemId].state = ActivityState.Finish;
            }
        }
    }

    /// <summary>
    /// The title is the same in all three known states. The progress label appears only in Wait:
    /// the live countdown for the reward that is counting, and the "not_start" text for later ones.
    /// </summary>
    public void RefreshOnlineRewardData()
    {
        progressLabel.gameObject.SetActive(false);

        if (Activity.ActivityStatus[ActivityId.OnlineReward][ItemId].state == ActivityState.Received)
        {
            titleLabel.text = LocalizationTool.GetText("online_reward_name_" + onlineRewardData.ID);
        }
        else if (Activity.ActivityStatus[ActivityId.OnlineReward][ItemId].state == ActivityState.Finish)
        {
            // 未领取:显示标题
            titleLabel.text = LocalizationTool.GetText("online_reward_name_" + onlineRewardData.ID);
        }
        else if (Activity.ActivityStatus[ActivityId.OnlineReward][ItemId].state == ActivityState.Wait)
        {
            // 未领取:显示标题
            titleLabel.text = LocalizationTool.GetText("online_reward_name_" + onlineRewardData.ID);

            if (onlineRewardData.ID == Player.OlRwID)
            {
                progressLabel.gameObject.SetActive(true);
                progressLabel.text = UISystem.Instance.cityUI.CurrentOnlineRewardTime();
            }
            else
            {
                progressLabel.gameObject.SetActive(true);
                progressLabel.text = TextManager.GetText("not_start");
            }
        }

        for (int i = 0; i < 4; ++i)
        {
            if (i < onlineRewardData.RewardTypeList.Count && onlineRewardData.RewardTypeList[i] > 0)
            {
                rewards[i].SetActive(true);

                MailAttachmentItem mailAttachItem = rewards[i].GetComponentInChildren<MailAttachmentItem>();
                // A slot without a MailAttachmentItem is left visible but unfilled.
                if (mailAttachItem != null)
                {
                    mailAttachItem.Reset(onlineRewardData.RewardIdList[i], (ItemType)onlineRewardData.RewardTypeList[i], onlineRewardData.RewardCountList[i], true);
                }
            }
            else
            {
                rewards[i].SetActive(false);
            }
        }

        RefreshFinishState();
    }

    public void RefreshGrowFundData()
    {
        titleLabel.text = LocalizationTool.GetText("grow_fund_name_" + growFundData.Level);

        progressLabel.gameObject.SetActive(false);
        for (int i = 0; i < 4; ++i)
        {
            if (i < growFundData.RewardTypeList.Count && growFundData.RewardTypeList[i] > 0)
            {
                rewards[i].SetActive(true);
                MailAttachmentItem mailAttachItem = rewards[i].GetComponentInChildren<MailAttachmentItem>();
                mailAttachItem.Reset(growFundData.RewardIdList[i], (ItemType)growFundData.RewardTypeList[i], growFundData.RewardCountList[i], true);
            }
            else
            {
                rewards[i].SetActive(false);
            }
        }

        RefreshFinishState();
    }

    public void RefreshMonthCardGroupPurchaseData()
    {
        titleLabel.text = LocalizationTool.GetText("month_card_group_purchase_name_" + monthCardGroupPurchaseData.ID);

        progressLabel.gameObject.SetActive(false);
        for (int i = 0; i < 4; ++i)
        {
            if (i < monthCardGroupPurchaseData.RewardTypeList.Count && monthCardGroupPurchaseData.RewardTypeList[i] > 0)
            {
                rewards[i].SetActive(true);
                MailAttachmentItem mailAttachItem = rewards[i].GetComponentInChildren<MailAttachmentItem>();
                mailAttachItem.Reset(monthCardGroupPurchaseData.RewardIdList[i], (ItemType)monthCardGroupPurchaseData.RewardTypeList[i], monthCardGroupPurchaseData.RewardCountList[i], true);
            }
            else
            {
                rewards[i].SetActive(false);
            }
        }

        RefreshFinishState();
    }

    /// <summary>
    /// The title color depends on whether the reward is claimable or claimed. Hero names are
    /// appended with gained heroes wrapped in the highlight tag, e.g. A gained and B not gives the
    /// tagged A, a tagged comma, then plain B.
    /// </summary>
    public void RefreshHeroLevelUpRewardData()
    {
        if (Activity.ActivityStatus[ActivityId.HeroLevelUp][ItemId].state == ActivityState.Finish || Activity.ActivityStatus[ActivityId.HeroLevelUp][ItemId].state == ActivityState.Received)
        {
            titleLabel.text = string.Format("[FEF43D]{0}：[-]", LocalizationTool.GetText("hero_combo_" + heroLevelRewardData.ID));
        }
        else
        {
            titleLabel.text = string.Format("[FFFFFF]{0}：[-]", LocalizationTool.GetText("hero_combo_" + heroLevelRewardData.ID));
        }

        // Counts the heroes processed so the separator is skipped after the last name.
        int i = 0;
        string name = string.Empty;
        foreach (int id in heroLevelRewardData.HeroIdList)
        {
            if (GameSystem.Heros[(HeroId)id].Gained)
            {
                name = string.Format("[FEF43D]{0}[-]", GameSystem.Heros[(HeroId)id].NameText);
            }
            else
            {
                name = GameSystem.Heros[(HeroId)id].NameText;
            }
            titleLabel.text += name;
            // The separator takes the color of the hero before it.
            if (i < heroLevelRewardData.HeroIdList.Count - 1)
            {
                if (GameSystem.Heros[(HeroId)id].Gained)
                {
                    titleLabel.text += "[FEF43D]，[-]";
                }
                else
                {
                    titleLabel.text += "，";
                }
            }
            ++i;
        }
        
        progressLabel.gameObject.SetActive(true);
        
        progressLabel.text = string.Format(LocalizationTool.GetText("level_"), heroLevelRewardData.Level);

        for (int j = 0; j < 4; ++j)
        {
            if (j < heroLevelRewardData.RewardTypeList.Count && heroLevelRewardData.RewardTypeList[j] > 0)
            {
                rewards[j].SetActive(true);
                MailAttachmentItem mailAttachItem = rewards[j].GetComponentInChildren<MailAttachmentItem>();
                mailAttachItem.Reset(heroLevelRewardData.RewardIdList[j], (ItemType)heroLevelRewardData.RewardTypeList[j], heroLevelRewardData.RewardCountList[j], true);
            }
            else
            {
                rewards[j].SetActive(false);
            }
        }

        RefreshFinishState();
    }

    /// <summary>
    /// Only DailyTask updates the label, e.g. num 3 with JobNum 5 gives "3/5"; for other activities
    /// only the finish state is refreshed.
    /// </summary>
    public void RefreshProgress(int num)
    {
        switch (ActId)
        {
            case ActivityId.DailyTask:
                progressLabel.text = string.Format("{0}/{1}", num, dailyTaskData.JobNum);
                break;
        }

        RefreshFinishState();
    }

    /// <summary>
    /// The progress label is made visible here, but its text is filled by RefreshProgress.
    /// </summary>
    public void RefreshDailyTask()
    {
        titleLabel.text = LocalizationTool.GetText("daily_task_title_" + dailyTaskData.JobId);

        progressLabel.gameObject.SetActive(true);
        
        for (int i = 0; i < 4; ++i)
        {
            if (i < dailyTaskData.RewardTypeList.Count && dailyTaskData.RewardTypeList[i] > 0)
            {
                rewards[i].SetActive(true);

                int cityLvl = City.CityLevel;
                cityLvl = 1;
                MailAttachmentItem mailAttachItem = rewards[i].GetComponentInChildren<MailAttachmentItem>();
                mailAttachItem.Reset(dailyTaskData.RewardIdList[i], (ItemType)dailyTaskData.RewardTypeList[i], dailyTaskData.RewardCountList[i] * cityLvl, true);
            }
            else
            {
                rewards[i].SetActive(false);
            }
        }

        RefreshFinishState();
    }

    /// <summary>
    /// Progress is the consumed amount against this tier's threshold, e.g. Activity.YBCut 120 and
    /// YB 300 give "120/300".
    /// </summary>
    public void RefreshYBReward()
    {
        titleLabel.text = string.Format(TextManager.GetText("consume_YB"), ybRewardData.YB);
        
        progressLabel.gameObject.SetActive(true);
        
        progressLabel.text = string.Format("{0}/{1}", Activity.YBCut, ybRewardData.YB);
        
        for (int i = 0; i < 4; ++i)
        {
            if (i < ybRewardData.RewardTypeList.Count && ybRewardData.RewardTypeList[i] > 0)
            {
                rewards[i].SetActive(true);
                
                MailAttachmentItem mailAttachItem = rewards[i].GetComponentInChildren<MailAttachmentItem>();
                mailAttachItem.Reset(ybRewardData.RewardIdList[i], (ItemType)ybRewardData.RewardTypeList[i], ybRewardData.RewardCountList[i], true);
            }
            else
            {
                rewards[i].SetActive(false);
            }
        }

        RefreshFinishState();
    }

    /// <summary>
    /// Lighter than RefreshYBReward: it updates only the progress text and the state, leaving the
    /// title and the slots untouched.
    /// </summary>
    public void RefreshYBRewardProgress()
    {
        progressLabel.text = string.Format("{0}/{1}", Activity.YBCut, ybRewardData.YB);
        RefreshFinishState();
    }

    /// <summary>
    /// Received hides the button and shows the claimed badge; Finish shows the active button; Wait
    /// shows the inactive one. Any other state changes nothing, and the Received branch leaves
    /// blackMask as it was.
    /// </summary>
    public void RefreshFinishState()
    {
        if (Activity.ActivityStatus[ActId][ItemId].state == ActivityState.Received)
        {
            gainButton.gameObject.SetActive(false);
           
            hasGain.SetActive(true);
            hasReached.SetActive(false);
        }
        else if (Activity.ActivityStatus[ActId][ItemId].state == ActivityState.Finish)
        {
            gainButton.gameObject.SetActive(true);
            activeBtn.SetActive(true);
            inActiveBtn.SetActive(false);
            blackMask.SetActive(false);
            hasGain.SetActive(false);
            hasReached.SetActive(false);
        }
        else if (Activity.ActivityStatus[ActId][ItemId].state == ActivityState.Wait)
        {
            gainButton.gameObject.SetActive(true);
            activeBtn.SetActive(false);
            inActiveBtn.SetActive(true);
            blackMask.SetActive(false);
            hasGain.SetActive(false);
            hasReached.SetActive(false);
        }
    }

    public void OnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (Event_OnClick != null)
        {
            Event_OnClick(this);
        }
    }
}
