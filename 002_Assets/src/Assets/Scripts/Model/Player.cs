/*
 * Holds the signed-in player's state in one lazily created instance and exposes it through static
 * properties. Most setters store the value and then raise a matching Action so screens can
 * refresh. Server replies come in through the InitSync methods (player, upper, daily, pet halo,
 * VIP gift). These parse JsonObject fields and push them through the setters, and in some places
 * write fields directly so no event fires. Update does the periodic work: it asks for an AP
 * refresh once the recovery interval has passed, counts down the tax timer and re-raises the
 * out-PK event after that time has passed. Family, AP purchase and share-reward requests go
 * through NetworkManager, and their callbacks apply the reply only when its code equals CODE_OK.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GOLib;
using SimpleJson;

/// <summary>
/// Every public member is static and forwards to the single instance, so callers never hold or pass
/// a Player reference.
/// </summary>
public class Player {

    /// <summary>
    /// Backing instance, assigned only by the Instance getter on first access and never replaced
    /// afterwards.
    /// </summary>
    private static Player instance;

    /// <summary>
    /// Handlers that setters and sync methods below invoke after a change; each shown invocation
    /// checks for null first, so an event with no subscribers is simply skipped.
    /// </summary>
    public Action<int> Event_YuanBaoConsumed;
    public Action Event_UpperChanged;
    public Action Event_APChanged;
    public Action Event_APLimitChanged;
    public Action Event_OutPKTimeChanged;
    public Action Event_TaxTimerUpdate;
    public Action Event_MonthCardDaysChanged;
    public Action Event_SuperMonthCardDaysChanged;
    public Action Event_GetFamilyInfo;
    public Action Event_FamilyQuited;
    public Action Event_FamilyDismissed;
    public Action Event_FamilyTeamStateChanged;
    public Action Event_FamilyFightTeamStateChanged;
    public Action Event_VipLevelChanged;
    public Action Event_VipExpChanged;
    public Action Event_MarketRefreshRemainingCountChanged;
    public Action Event_FamilyLost;
    public Action<bool> Event_GrapgicSettingChanged;
    public Action<bool> Event_GraphicPM_Changed;
    public Action<bool> Event_GraphicSunShine_Changed;
    public Action<int> Event_InvadeWinTimesChanged;
    public Action<int> Event_RobberWinTimesChanged;
    public Action Event_TraderBuyCountChanged;
    public Action Event_TraderRefreshCountChanged;
    public Action Event_SecretShopBuyCountChanged;
    public Action Event_SecretShopRefreshCountChanged;
    public Action Event_FamilyShopResetCountChanged;
    public Action Event_CityNoChanged;
    public Action Event_LastSecretShopShowTimeChanged;
    public Action Event_TotalFightingPowerChanged;
    public Action Event_MyHeadIconChanged;
    public Action Event_PreAttackCityFightCountChanged;
    public Action Event_ExchangeActivityEndTimeChanged;
    public Action Event_GuideTargetRewardGained;
    public Action Event_StrollCountChanged;
    public Action Event_OverSeaFactionBattleActivityEndTimeChanged;
    public Action Event_PetHaloEffectCanged;
    public Action Event_PetIdShowedChanged;

    /// <summary>
    /// Per-player values; many have no event and are changed only through the static properties or
    /// the InitSync methods.
    /// </summary>
    private int uid;
    private int serverId;
    private string serverName;
    private string playerName;
    private long createTime;
    private int upperId;
    private int upperClass;
    private string upperCityNameText;
    private string upperPlayerNameText;
    /// <summary>
    /// Snapshot of the previous upper, copied by InitSyncUpperData from the current upper fields
    /// just before it overwrites them.
    /// </summary>
    private int preUpperId;
    private int preUpperClass;
    private string preUpperCityNameText;
    private string preUpperPlayerNameText;
    private string belongStateText;
    private string belongAreaText;
    private int renamedTimes;
    /// <summary>
    /// Whole-number AP kept beside apFloat; only the APFloat setter writes it, by truncating the
    /// float.
    /// </summary>
    private int ap;
    private float apFloat;
    /// <summary>
    /// Millisecond timestamp of the last AP sync; Update divides it by 1000 to compare it with
    /// server time in seconds.
    /// </summary>
    private long apLastSyncTimes;
    private int apBuyTimes;
    /// <summary>
    /// True while a RefreshAP request is outstanding, so Update does not send a second one before
    /// RefreshAPFinish clears it.
    /// </summary>
    private bool isRefreshing;
    /// <summary>
    /// Raw millisecond value; SetOutPKTime also turns it into outPKDateTime, which the countdown in
    /// GetLeftOutPKTime reads.
    /// </summary>
    private long outPKTime;
    private int marketRefreshCount;
    private int invadeWinTimes;
    private int robberWinTimes;
    private int headIconId;
    private int platformId;
    private float taxTimer;
    private long tLimitTimeReward;
    private bool isPaidReward;
    private bool monthCardRecv;
    private bool superMonthCardRecv;
    private int rewardPayID;
    private int monthCardDays;
    private int superMonthCardDays;
    private int monthCheckInDays;
    private bool isMonthCheckin;
    private int todayMonthId;
    private int todayDayId;
    private int vip;
    private int vipExp;
    private int rechargeTotal;
    private Family family;
    private int familyId;
    private FamilyRole familyRole;
    private bool todayFamilyCheckIn;
    private FamilyTeamState familyTeamState;
    private FamilyFightTeamState familyFightTeamState;
    private bool isInvadeLosed;
    private int mTraderBuyCount;
    private int mTraderResetCount;
    private int mSecretShopBuyCount;
    private int mSecretShopResetCount;
    private int mFamilyShopResetCount;
    private int mPreAttackCityFightCount;
    private bool enableEnhancedGraphic;
    private bool enableGraphicPM;
    private bool enableGraphicSunShine;
    private long lastSecretShopShowTime;
    private long olRwStartTime;
    private int olRwID;
    private bool boughtGrowFund;
    private int currentTotalBuildingLevel;
    private int maxTotalBuildingLevel;
    private int maxHeroCount;
    private int totalFightingPower;
    private int moneyPacketSendCount;
    private int heroPayShow;
    private bool opTotalPayShow;
    private bool dailyRechargeShow;
    private int wxShareCount;
    private int officer;
    private long lastPrivateChatReadTime;
    private long exchangeActivityEndTime;
    private long overSeaFactionBattleEndTime;
    private FactionBattleType factionBattleType;
    private int mStrollCount;
    private int mPetIdShowed;
    /// <summary>
    /// Rebuilt as platformId_uid whenever UID is assigned; empty until then.
    /// </summary>
    private string uidString = string.Empty;
    private int cityNo = GOLib.Tool.SecurityTool.EncryptInt(0);
    private List<int> opendACCityId = new List<int>(108);
    private DateTime outPKDateTime = DateTime.Now;
    private List<int> paidIds = new List<int>();
    /// <summary>
    /// Maps a gift-bag pay id to whether its reward has been received (isrecv equal to 1 in the
    /// sync data).
    /// </summary>
    private Dictionary<int, bool> payGiftIds = new Dictionary<int, bool>();
    /// <summary>
    /// Rebuilt by InitSyncVipGiftData with one entry per VIP level found in the VIP data table.
    /// </summary>
    private Dictionary<int, VipGift> vipGiftDict = new Dictionary<int, VipGift>();
    private DateTime exchangeActivityEndTimeDate = DateTime.Now;
    private DateTime overSeaFactionBattleEndTimeDate = DateTime.Now;
    /// <summary>
    /// Starts true, so the guide-target reward counts as gained until a sync carrying newTarget
    /// says otherwise.
    /// </summary>
    private bool mIsGuideRewardGained = true;
    /// <summary>
    /// Active pet halo effects; RenewHaloEffectList and CheckHaloEffectDuration remove entries
    /// whose duration has run out.
    /// </summary>
    private List<PetHaloEffect> mPetHaloEffectList = new List<PetHaloEffect>();

    public static Player Instance
    {
        get
        {
            // Creates the instance on first access; every static property below reaches its field
            // through this getter.
            if (instance == null)
                instance = new Player();
            return instance;
        }
    }

    public static int UID
    {
        get { return Instance.uid; }
        set
        {
            Instance.uid = value;
            // Built from the platform id current at the moment UID is set, so PlatformId must be
            // assigned first, and changing PlatformId later does not refresh this string. For
            // example, platform 3 with uid 1001 gives 3_1001.
            Instance.uidString = Instance.platformId + "_" + Instance.uid;
        }
    }

    public static string UIDString
    {
        get { return Instance.uidString; }
    }

    public static int PlatformId
    {
		get{ return Instance.platformId; }
        set
        {
            Instance.platformId = value;
        }
    }

    public static int ServerId
    {
        get { return Instance.serverId; }
        set
        {
            Instance.serverId = value;
        }
    }

    public static string ServerName
    {
        get { return Instance.serverName; }
        set
        {
            Instance.serverName = value;
        }
    }

    public static string PlayerName
    {
        get { return Instance.playerName; }
        set
        {
            Instance.playerName = value;
        }
    }

    public static long CreateTime
    {
        get { return Instance.createTime; }
        set
        {
            Instance.createTime = value;
        }
    }

    public static int CityNo
    {
        get { return Instance.cityNo; }
        set
        {
            Instance.cityNo = value;
            // Looks up the NPC city entry for the new number to get its state, then refreshes both
            // localized texts before Event_CityNoChanged fires, so handlers already read the new
            // names.
            var cityData = DataManager.GetNPCCityData(Instance.cityNo);
            Instance.belongStateText = LocalizationTool.GetText(string.Format("state_{0}", cityData.State));
            Instance.belongAreaText = LocalizationTool.GetText(string.Format("npc_city_name_{0}", Instance.cityNo));
            if (Instance.Event_CityNoChanged != null)
                Instance.Event_CityNoChanged();
        }
    }

    public static int YuanBao
    {
        // Stored as the Diamond resource in GameSystem, not in a field here, so setting it goes
        // through GameSystem.SetResourceCount.
        get { return GameSystem.Resources[ResourceId.Diamond].ResourceCount; }
        set { GameSystem.SetResourceCount(ResourceId.Diamond, value); }
    }
    
    public static int FactionBattleMedal
    {
        // Same pass-through to GameSystem resources as YuanBao, using the FactionBattleMedal
        // resource id.
        get { return GameSystem.Resources[ResourceId.FactionBattleMedal].ResourceCount; }
        set { GameSystem.SetResourceCount(ResourceId.FactionBattleMedal, value); }
    }

    public static int UpperId
    {
        get { return Instance.upperId; }
        set
        {
            Instance.upperId = value;
            if (Instance.Event_UpperChanged != null)
                Instance.Event_UpperChanged();
        }
    }

    public static int PreUpperId
    {
        get { return Instance.preUpperId; }
    }

    public static int PreUpperClass
    {
        get { return Instance.preUpperClass; }
    }

    public static string PreUpperCityNameText
    {
        get { return Instance.preUpperCityNameText; }
    }

    public static string PreUpperPlayerNameText
    {
        get { return Instance.preUpperPlayerNameText; }
    }

    public static string BelongStateText
    {
        get { return Instance.belongStateText; }
    }

    public static string BelongAreaText
    {
        get { return Instance.belongAreaText; }
    }

    public static List<int> OpendACCityId
    {
        // Returns the live list itself, so callers that modify it change the player's state
        // directly.
        get { return Instance.opendACCityId; }
    }

    public static string UpperCityNameText
    {
        get { return Instance.upperCityNameText; }
    }

    public static string UpperPlayerNameText
    {
        get { return Instance.upperPlayerNameText; }
    }

    public static int HeroPayShow
    {
        get { return Instance.heroPayShow;}
        set{ 
            Instance.heroPayShow = value;
            // A positive value is passed to ShowHeroPayButton as it is; zero or any negative value
            // is passed as 0.
            if(HeroPayShow > 0)
                UISystem.Instance.cityUI.ShowHeroPayButton(HeroPayShow);
            else 
                UISystem.Instance.cityUI.ShowHeroPayButton(0);
        }
    }

    public static bool OpTotalPayShow
    {
        get { return Instance.opTotalPayShow;  }
        set { 
            Instance.opTotalPayShow = value;
            // Each assignment pushes the flag straight to the city UI button, so the value and the
            // button stay in step.
            UISystem.Instance.cityUI.ShowOpTotalPayButton(OpTotalPayShow);
        }
    }

    public static bool DailyRechargeShow
    {
        get { return Instance.dailyRechargeShow; }
        set { 
            Instance.dailyRechargeShow = value;
            UISystem.Instance.cityUI.ShowDailyRechargeButton(value);
        }
    }

    public static int RenamedTimes
    {
        get { return Instance.renamedTimes; }
        set { Instance.renamedTimes = value; }
    }

    public static int AP
    {
        get { return Instance.ap; }
    }

    public static float APFloat
    {
        get { return Instance.apFloat; }
        set {
            Instance.apFloat = value; 
            // The cast truncates toward zero, so 7.9 gives AP 7; the integer AP only moves when
            // the float crosses a whole number.
            Instance.ap = (int)value;
            if (Instance.Event_APChanged != null)
                Instance.Event_APChanged();
        }
    }

    public static int AP_Limit
    {
        // Computed on every read from the VIP table, so it follows Vip; InitSyncPlayerData hooks
        // Event_VipLevelChanged to raise Event_APLimitChanged for that reason.
        get { return Constant.AP_MAX + DataManager.GetVipData(Vip).ApPlus; }
    }

    public static long APLastSyncTimes
    {
        get { return Instance.apLastSyncTimes; }
        set { Instance.apLastSyncTimes = value; }
    }

    public static int APBuyTimes
    {
        get { return Instance.apBuyTimes; }
        set { Instance.apBuyTimes = value; }
    }

    public static int RewardPayID
    {
        get { return Instance.rewardPayID; }
        set{ Instance.rewardPayID = value;}
    }

    public static long TLimitTimeReward
    {
        get { return Instance.tLimitTimeReward; }
        set { Instance.tLimitTimeReward = value; }
    }

    public static List<int> PaidIds
    {
        get { return Instance.paidIds; }
        // Replaces the whole list; InitSyncPlayerData instead clears and refills the existing
        // list.
        set{ Instance.paidIds = value; }
    }

    public static Dictionary<int, bool> PayGiftIds
    {
        get { return Instance.payGiftIds; }
        set { Instance.payGiftIds = value; }
    }

    public static bool IsPaidReward
    {
        get { return Instance.isPaidReward; }
        set { Instance.isPaidReward = value; }
    }

    public static bool MonthCardRecv
    {
        get { return Instance.monthCardRecv; }
        set { Instance.monthCardRecv = value; }
    }

    public static int MonthCardDays
    {
        get { return Instance.monthCardDays; }
        set { 
            Instance.monthCardDays = value;
            if (Instance.Event_MonthCardDaysChanged != null)
                Instance.Event_MonthCardDaysChanged();
        }
    }

    public static bool SuperMonthCardRecv
    {
        get { return Instance.superMonthCardRecv; }
        set { Instance.superMonthCardRecv = value; }
    }

    public static int SuperMonthCardDays
    {
        get { return Instance.superMonthCardDays; }
        set { 
            Instance.superMonthCardDays = value;
            if (Instance.Event_SuperMonthCardDaysChanged != null)
                Instance.Event_SuperMonthCardDaysChanged();
        }
    }

    public static int MonthCheckInDays
    {
        get { return Instance.monthCheckInDays; }
        set { Instance.monthCheckInDays = value; }
    }

    public static bool IsMonthCheckin
    {
        get { return Instance.isMonthCheckin; }
        set { Instance.isMonthCheckin = value; }
    }

    public static int TodayMonthId
    {
        get { return Instance.todayMonthId; }
        set { Instance.todayMonthId = value; }
    }

    public static int TodayDayId
    {
        get { return Instance.todayDayId; }
        set { Instance.todayDayId = value; }
    }

    public static Family Family
    {
        get { return Instance.family;  }
        set { Instance.family = value; }
    }

    public static int FamilyId
    {
        get { return Instance.familyId;  }
        set{
            // Compares before storing, so the event fires on any change of id, including 0 to a
            // new family, and does not fire when the same id is assigned again.
            bool lost = Instance.familyId != value;
            Instance.familyId = value;
            
            if(lost && Instance.Event_FamilyLost != null)
                Instance.Event_FamilyLost();
        }
    }

    public static FamilyRole FamilyRole
    {
        get { return Instance.familyRole;  }
        set{ Instance.familyRole = value;   }
    }

    public static bool TodayCheckIn
    {
        get { return Instance.todayFamilyCheckIn; }
        set { Instance.todayFamilyCheckIn = value; }
    }

    public static int Vip
    {
        get { return Instance.vip; }
        set { 
            // Event_VipLevelChanged is raised only when the level actually differs from the stored
            // one.
            bool flag = Instance.vip == value;
            Instance.vip = value;
            if(!flag && Instance.Event_VipLevelChanged != null)
                Instance.Event_VipLevelChanged();
        }
    }

    public static int VipExp
    {
        get { return Instance.vipExp; }
        set { 
            Instance.vipExp = value;
            // The level is recomputed from the exp thresholds, which can raise
            // Event_VipLevelChanged before Event_VipExpChanged fires.
            Vip = Player.GetVipLevelFromVipExp(Instance.vipExp);
            if (Instance.Event_VipExpChanged != null)
                Instance.Event_VipExpChanged();
        }
    }

    public static Dictionary<int, VipGift> VipGiftDict
    {
        get { return Instance.vipGiftDict; }
    }

    public static int RechargeTotal
    {
        get { return Instance.rechargeTotal; }
        set { Instance.rechargeTotal = value; }
    }

    public static int TraderBuyCount
    {
        get { return Instance.mTraderBuyCount; }
		set
        {
            Instance.mTraderBuyCount = value;
            if (instance.Event_TraderBuyCountChanged != null)
                instance.Event_TraderBuyCountChanged();
        }
    }

    public static int TraderResetCount
    {
        get { return Instance.mTraderResetCount; }
        set
        {
            Instance.mTraderResetCount = value;
            if(instance.Event_TraderRefreshCountChanged != null)
                instance.Event_TraderRefreshCountChanged();
        }
    }

    public static int TraderResetCost
    {
        // Cost grows linearly with the resets already done; after 2 resets the next costs 3 ×
        // TRADER_PRICE_PARAM.
        get { return (TraderResetCount + 1) * Constant.TRADER_PRICE_PARAM; }
    }

    public static int SecretShopBuyCount
    {
        get { return Instance.mSecretShopBuyCount; }
        set
        {
            Instance.mSecretShopBuyCount = value;
            if (Instance.Event_SecretShopBuyCountChanged != null)
                Instance.Event_SecretShopBuyCountChanged();
        }
    }

    public static int SecretShopResetCount
    {
        get { return Instance.mSecretShopResetCount; }
        set
        {
            Instance.mSecretShopResetCount = value;
            if (Instance.Event_SecretShopRefreshCountChanged != null)
                Instance.Event_SecretShopRefreshCountChanged();
        }
    }

    public static int SecretShopResetCost
    {
        // Uses the same price parameter and linear rule as the trader reset cost.
        get { return (SecretShopResetCount + 1) * Constant.TRADER_PRICE_PARAM; }
    }

    public static int FamilyShopResetCount
    {
        get { return Instance.mFamilyShopResetCount; }
		set
        {
            Instance.mFamilyShopResetCount = value;
            if (Instance.Event_FamilyShopResetCountChanged != null)
                Instance.Event_FamilyShopResetCountChanged();
        }
    }

    public static int FamilyShopResetCost
    {
        // A base cost plus one step per reset done; after 2 resets the next costs
        // FAMILY_SHOP_REFRESH_COST + 2 × FAMILY_SHOP_REFRESH_COST_ADD.
        get { return Constant.FAMILY_SHOP_REFRESH_COST + FamilyShopResetCount * Constant.FAMILY_SHOP_REFRESH_COST_ADD; }
    }

    public static int MaxTournamentResetCount
    {
        // The VIP table adds extra arena resets for the current level on top of the constant
        // maximum.
        get { return Constant.TOURNAMENT_RESET_COUNT_MAX + DataManager.GetVipData(Vip).ArenaReset; }
    }

    public static int PreAttackCityFightCount
    {
        get { return instance.mPreAttackCityFightCount; }
        set
        {
            instance.mPreAttackCityFightCount = value;
            if (instance.Event_PreAttackCityFightCountChanged != null)
                instance.Event_PreAttackCityFightCountChanged();
        }
    }

    public static int LeftPreAttackCityFightCount
    {
        // Becomes negative if the fight count goes above the maximum; HasPreAttackCityFightCount
        // gives the same comparison as a bool.
        get { return Constant.MAX_PRE_ATTACK_CITY_FIGHT_COUNT - PreAttackCityFightCount; }
    }

    public static bool HasPreAttackCityFightCount
    {
        get { return Constant.MAX_PRE_ATTACK_CITY_FIGHT_COUNT > PreAttackCityFightCount; }
    }

    public static void SetOutPKTime(long outPKTime)
    {
        Instance.outPKTime = outPKTime;
        // Treats the argument as milliseconds since the Unix epoch. The epoch is converted to
        // local time so that the result compares directly with DateTime.Now in GetLeftOutPKTime.
        DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0).ToLocalTime();
        Instance.outPKDateTime = epoch.AddMilliseconds(Instance.outPKTime);
        if (Instance.Event_OutPKTimeChanged != null)
            Instance.Event_OutPKTimeChanged();
    }

    public static DateTime OutPKDateTime
    {
        get { return Instance.outPKDateTime; }
        set { Instance.outPKDateTime = value; }
    }

    public static bool IsGuideRewardGained 
    { 
        get{
			return Instance.mIsGuideRewardGained; 
        }
        set { 
            Instance.mIsGuideRewardGained = value; 
            if(Instance.Event_GuideTargetRewardGained != null)
                Instance.Event_GuideTargetRewardGained();
        }
    }

    public static int StrollCount
    {
        get{ return Instance.mStrollCount; }
        set
        {
            Instance.mStrollCount = value;
            if (Instance.Event_StrollCountChanged != null)
                Instance.Event_StrollCountChanged();
        }
    }

    public static List<PetHaloEffect> PetHaloEffectList
    {
        get { return Instance.mPetHaloEffectList; }
    }

    public static void SetExchengeActivityEndTime(long time)
    {
        Instance.exchangeActivityEndTime = time;
        // Same millisecond-to-local-DateTime conversion as SetOutPKTime.
        DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0).ToLocalTime();
        Instance.exchangeActivityEndTimeDate = epoch.AddMilliseconds(Instance.exchangeActivityEndTime);
        if (Instance.Event_ExchangeActivityEndTimeChanged != null)
            Instance.Event_ExchangeActivityEndTimeChanged();
    }

    public static void SetOverSeaFactionBattleEndTime(long time)
    {
        Instance.overSeaFactionBattleEndTime = time;
        // Same millisecond conversion, applied to the over-sea faction battle end time.
        DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0).ToLocalTime();
        Instance.overSeaFactionBattleEndTimeDate = epoch.AddMilliseconds(Instance.overSeaFactionBattleEndTime);
        if (Instance.Event_ExchangeActivityEndTimeChanged != null)
            Instance.Event_ExchangeActivityEndTimeChanged();
    }

    public static bool IsExchangeActivityOpen
    {
        // Compares the raw millisecond end time with GetCurrentServerTimeLong, so both values must
        // be in the same unit.
        get{ return Instance.exchangeActivityEndTime > GameSystem.GetCurrentServerTimeLong(); }
    }

    public static bool IsOverSeaFactionBattleOpen
    {
        get { return Instance.overSeaFactionBattleEndTime > GameSystem.GetCurrentServerTimeLong(); }
    }

    public static FactionBattleType FactionBattleType
    {
        get { return Instance.factionBattleType; }
        set { Instance.factionBattleType = value; }
    }

    public static DateTime ExchangeActivityEndTime
    {
        get{ return Instance.exchangeActivityEndTimeDate; }    
    }

    public static DateTime OverSeaFBattleActivityEndTime
    {
        get { return Instance.overSeaFactionBattleEndTimeDate; }
    }

	public static long OlRwStartTime {
		get { return Instance.olRwStartTime;}
		set{ Instance.olRwStartTime = value;}
	}

	public static int OlRwID {
		get{ return Instance.olRwID;}
		set{ Instance.olRwID = value;}
	}

    public static bool BoughtGrowFund
    {
        get { return Instance.boughtGrowFund; }
        set { 
            Instance.boughtGrowFund = value;
            // Only a true value touches the UI, by hiding the grow fund button; assigning false
            // leaves the button as it is.
            if(Instance.boughtGrowFund)
                UISystem.Instance.cityUI.HideGrowFundButton();
        }
    }

    public static int HeadIconId
    {
        get { return Instance.headIconId; }
        set { 
            Instance.headIconId = value; 
            if(Instance.Event_MyHeadIconChanged != null)
                Instance.Event_MyHeadIconChanged();
        }
    }

    public static float TaxTimer
    {
        get { return Instance.taxTimer; }
        set { 
            Instance.taxTimer = value; 
            if (Instance.Event_TaxTimerUpdate != null)
                Instance.Event_TaxTimerUpdate();
        }
    }

    public static FamilyTeamState FamilyTeamState
    {
        get { return Instance.familyTeamState; }
        set {
            Instance.familyTeamState = value;
            if (Instance.Event_FamilyTeamStateChanged != null)
                Instance.Event_FamilyTeamStateChanged();

            // After the handlers have run, the family red-dot visibility is checked again against
            // the new state.
            UISystem.Instance.cityUI.CheckFamilyDotVisibility();
        }
    }

    public static FamilyFightTeamState FamilyFightTeamState
    {
        get { return Instance.familyFightTeamState; }
        set
        {
            Instance.familyFightTeamState = value;
            if (Instance.Event_FamilyFightTeamStateChanged != null)
                Instance.Event_FamilyFightTeamStateChanged();

            UISystem.Instance.cityUI.CheckFamilyDotVisibility();
        }
    }

    public static int MarketRefreshCount
    {
        get { return Instance.marketRefreshCount; }
        set
        {
            Instance.marketRefreshCount = value;
            if (Instance.Event_MarketRefreshRemainingCountChanged != null)
                Instance.Event_MarketRefreshRemainingCountChanged();
        }
    }

    public static int InvadeWinTimes
    {
        get { return Instance.invadeWinTimes; }
        set
        {
            Instance.invadeWinTimes = value;
            if (Instance.Event_InvadeWinTimesChanged != null)
            {
                Instance.Event_InvadeWinTimesChanged(value);
            }
        }
    }

    public static int RobberWinTimes
    {
        get { return Instance.robberWinTimes; }
        set { 
            Instance.robberWinTimes = value;
            if (Instance.Event_RobberWinTimesChanged != null)
                Instance.Event_RobberWinTimesChanged(value);
        }
    }

    public static bool IsInvadeLosed
    {
        get { return Instance.isInvadeLosed; }
        set { Instance.isInvadeLosed = value;  }
    }

    public static bool EnableEnhancedGraphic
    {
        get{ return Instance.enableEnhancedGraphic; }
        set{ Instance.enableEnhancedGraphic = value;
            // Saves the choice through PlayerProfile before notifying. Because of this, the
            // load-then-assign in InitSyncPlayerData writes the loaded value back to the profile.
            PlayerProfile.SaveGraphicQuality(value);
            if(Instance.Event_GrapgicSettingChanged != null)
                Instance.Event_GrapgicSettingChanged(value);
        }
    }

    public static bool EnableGraphicSunShine
    {
        get { return Instance.enableGraphicSunShine; }
        set
        {
            Instance.enableGraphicSunShine = value;
            PlayerProfile.SaveGraphicSunShine(value);
            if (Instance.Event_GraphicSunShine_Changed != null)
                Instance.Event_GraphicSunShine_Changed(value);
        }
    }

    public static bool EnableGraphicPM
    {
        get { return Instance.enableGraphicPM; }
        set{ 
            Instance.enableGraphicPM = value;
            PlayerProfile.SaveGraphicPM(value);
            if(Instance.Event_GraphicPM_Changed != null)
                Instance.Event_GraphicPM_Changed(value);
        }
    }

    public static long LastSecretShopShowTime
    {
        get { return Instance.lastSecretShopShowTime; }
        set { 
            Instance.lastSecretShopShowTime = value;
            if(Instance.Event_LastSecretShopShowTimeChanged != null)
                Instance.Event_LastSecretShopShowTimeChanged();
        }
    }   

    public static int CurrentTotalBuildingLevel
    {
        get { return Instance.currentTotalBuildingLevel; }
        set { Instance.currentTotalBuildingLevel = value; }
    }

    public static int MaxTotalBuildingLevel
    {
        get { return Instance.maxTotalBuildingLevel; }
        set { Instance.maxTotalBuildingLevel = value; }
    }

    public static int MaxHeroCount
    {
        get { return Instance.maxHeroCount; }
        set { Instance.maxHeroCount = value; }
    }

    public static int TotalFightingPower
    {
        get { return Instance.totalFightingPower; }
    }

    public static int MoneyPacketSendCount {
        get { return Instance.moneyPacketSendCount; }
        set { Instance.moneyPacketSendCount = value; }
    }

    public static int WXShareCount
    {
        get { return Instance.wxShareCount; }
        set { Instance.wxShareCount = value; }
    }

    public static int Officer
    {
        get { return Instance.officer; }
        set { Instance.officer = value; }
    }

    public static long LastPrivateChatReadTime
    {
        get { return Instance.lastPrivateChatReadTime; }
        set { Instance.lastPrivateChatReadTime = value; }
    }

    public static int PetIdShowed
    {
        get { return Instance.mPetIdShowed; }
		set
        {
            Instance.mPetIdShowed = value;
            // Saved to PlayerProfile on every assignment, in the same way as the graphics
            // switches.
            PlayerProfile.SavePetIdShowed(value);
            if(Instance.Event_PetIdShowedChanged != null)
                Instance.Event_PetIdShowedChanged();
        }
    }


    public static void InitSyncPlayerData(JsonObject data)
    {
        // City level is read first because the resource and soldier unlock states are derived from
        // it.
        int cityLevel = Convert.ToInt32(data["cityLevel"]);
        GameSystem.ResourceUnlockState(cityLevel);
        GameSystem.SoldierUnlockState(cityLevel);
        GameSystem.LastResourceSyncTime = Convert.ToInt64(data["lastSync"]);
        // Seconds left until the next tax collection, computed as last tax time plus the interval
        // minus now. With last tax 1000, interval 600 and now 1300 it gives 300; Update then
        // counts it down.
        TaxTimer = Convert.ToSingle(GameSystem.LastTaxesTime - GameSystem.GetCurrentServerTime() + Constant.COLLECT_TAX_INTERVAL_OLD);
        Instance.createTime = Convert.ToInt64(data["regTime"]);
        City.CityLevel = cityLevel;
        City.CityClass = Convert.ToInt32(data["class"]);
        Player.PlayerName = Convert.ToString(data["nick"]);
        // Goes through the CityNo setter, which also refreshes the localized state and area names.
        Player.CityNo = Convert.ToInt32(data["cityNO"]);
        Player.YuanBao = Convert.ToInt32(data["diamond"]);
        City.SubCityCount = Convert.ToInt32(data["subNum"]);
        Player.RenamedTimes = Convert.ToInt32(data["renameNum"]);        	
		Player.APFloat = Convert.ToSingle(data["apValue"]);
        Player.APLastSyncTimes = Convert.ToInt64(data["apTime"]);
        Player.HeadIconId = Convert.ToInt32(data["headIcon"]);
        SetOutPKTime(Convert.ToInt64(data["outPkTime"]));
        // Vip is assigned first, but the VipExp setter then recomputes it from the exp thresholds,
        // so the exp value decides the final level.
        Player.Vip = Convert.ToInt32(data["vip"]);
        Player.VipExp = Convert.ToInt32(data["vipExp"]);
        Player.RechargeTotal = Convert.ToInt32(data["payTotal"]);
        Player.InvadeWinTimes = Convert.ToInt32(data["nInvadeWin"]);
        Player.RobberWinTimes = Convert.ToInt32(data["nRobberWin"]);
        // Written to fields directly, so the month card day events do not fire during this sync.
        Instance.monthCardDays = Convert.ToInt32(data["monthCardDays"]);
        Instance.superMonthCardDays = Convert.ToInt32(data["nSuperMCard"]);
        Instance.monthCheckInDays = Convert.ToInt32(data["nMonthCheckin"]);
        // The FamilyId setter raises Event_FamilyLost if this id differs from the one already
        // held.
        Player.FamilyId = Convert.ToInt32(data["teamid"]);

        // Cleared first so that a repeated sync replaces the list instead of appending to it. The
        // reply must contain paidPayid as an array; otherwise payIds is null and the foreach
        // throws.
        Instance.paidIds.Clear();
        var payIds = data["paidPayid"] as JsonArray;
        foreach (JsonObject p in payIds)
            Instance.paidIds.Add(Convert.ToInt32(p["payid"]));

        Instance.payGiftIds.Clear();
        var ids = data["payGiftIDs"] as JsonArray;
        foreach (JsonObject p in ids)
            Instance.payGiftIds.Add(Convert.ToInt32(p["payid"]), Convert.ToInt32(p["isrecv"]) == 1);

        UISystem.Instance.vassalsUI.LastTaxTime = Convert.ToInt64(data["levyTime"]);
        Activity.YBCut = Convert.ToInt32(data["ybCut"]);

        if (data.ContainsKey("bInvadeLose"))
            IsInvadeLosed = Convert.ToInt32(data["bInvadeLose"]) > 0 ? true : false;
        
        // These local display choices come from PlayerProfile rather than the server; their
        // setters save them back and raise their events.
        Player.EnableGraphicPM = PlayerProfile.LoadGraphicPM();
        Player.EnableGraphicSunShine = PlayerProfile.LoadGraphicSunShine();
        Player.PetIdShowed = PlayerProfile.LoadPetIdShowed();
        // Registered after Vip was assigned above, so the initial assignment does not trigger it;
        // later VIP level changes also refresh AP displays.
        Instance.Event_VipLevelChanged += () =>
        {
            if (Instance.Event_APChanged != null)
                Instance.Event_APChanged();
        };

        Player.LastSecretShopShowTime = Convert.ToInt64(data["mysticShopTime"]);

        if (data.ContainsKey("olRwTime"))
            OlRwStartTime = Convert.ToInt64(data["olRwTime"]);

        if (data.ContainsKey("olRwID"))
        {
            // Stored one ahead of the server value, with 0 mapped to 1001: a server value of 5
            // gives 6, and a server value of 0 gives 1, which becomes 1001.
            OlRwID = Convert.ToInt32(data["olRwID"]) + 1;
            if (OlRwID == 1) OlRwID = 1001;
        }

        if (data.ContainsKey("buyGrowFund"))
            BoughtGrowFund = Convert.ToInt32(data["buyGrowFund"]) == 1;

        if(data.ContainsKey("officer"))
            Officer = Convert.ToInt32(data["officer"]);

        // AP_Limit depends on Vip, so a level change also announces a new AP limit.
        Instance.Event_VipLevelChanged += () =>
        {
            if (Instance.Event_APLimitChanged != null)
                Instance.Event_APLimitChanged();
        };

        // Optional keys here are applied only when present; otherwise the value from an earlier
        // sync stays unchanged.
        if(data.ContainsKey("chatP2pReadTime"))
            LastPrivateChatReadTime = Convert.ToInt64(data["chatP2pReadTime"]);

        if(data.ContainsKey("swapEndTime"))
            SetExchengeActivityEndTime(Convert.ToInt64(data["swapEndTime"]));

        if(data.ContainsKey("newTarget"))
            IsGuideRewardGained = Convert.ToBoolean(data["newTarget"]);

        if(data.ContainsKey("strollTimes"))
            StrollCount = Convert.ToInt32(data["strollTimes"]);

        if(data.ContainsKey("overSeaFactionBattle"))
            SetOverSeaFactionBattleEndTime(Convert.ToInt64(data["overSeaFactionBattle"]));
    }

    public static void InitSyncUpperData(JsonObject data)
    {
        // The current upper moves into the pre fields before being overwritten, so the old and new
        // uppers can be compared afterwards.
        Instance.preUpperId = Instance.upperId;
        Instance.preUpperPlayerNameText = Instance.upperPlayerNameText;
        Instance.preUpperClass = Instance.upperClass;
        Instance.preUpperCityNameText = Instance.upperCityNameText;
        Instance.upperPlayerNameText = data["upperNick"].ToString();
        Instance.upperClass = Convert.ToInt32(data["upperClass"]);
        // The display text joins the upper's name with its city class text.
        Instance.upperCityNameText = string.Format("{0}{1}", Instance.upperPlayerNameText, City.GetCityClassText(Instance.upperClass));
        // UpperId is assigned last because its setter raises Event_UpperChanged, so handlers read
        // names and class that are already updated.
        Player.UpperId = Convert.ToInt32(data["upperID"]);
    }

    public static void InitSyncDailyData(JsonObject data)
    {
        Player.APBuyTimes = Convert.ToInt32(data["apBuyTimes"]);
        // Assigned to fields directly, so no events fire; UpdateMonthCardDot below refreshes the
        // dot from these flags afterwards.
        Instance.isPaidReward = Convert.ToInt32(data["isPaidReward"]) == 1;
        Instance.rewardPayID = Convert.ToInt32(data["rewardPayID"]);
        Instance.isMonthCheckin = Convert.ToInt32(data["isMonthCheckin"]) == 1;
        Instance.monthCardRecv = Convert.ToInt32(data["monthCardRecv"]) == 1;
        Instance.superMonthCardRecv = Convert.ToInt32(data["isSuperMCard"]) == 1;
        UISystem.Instance.cityUI.UpdateMonthCardDot();

        Instance.tLimitTimeReward = Convert.ToInt64(data["tLimitTimeReward"]);

        Instance.todayFamilyCheckIn = Convert.ToInt32(data["teamCheckin"]) == 1;
        Activity.DailyTaskBoxRecv = Convert.ToInt32(data["jobBoxRecv"]) == 1;

        // EatBaoZiState is 0 when closed, 1 when open and not yet received, and 2 when open and
        // received.
        if (Convert.ToInt32(data["eatbread_isopen"]) == 1)
            Activity.EatBaoZiState = Convert.ToInt32(data["eatbread_isrecv"]) == 1 ? 2 : 1;
        else
            Activity.EatBaoZiState = 0;

        Player.MarketRefreshCount = Convert.ToInt32(data["nShopRefresh"]);

        // The arena counters are stored on the tournament UI itself, not on Player.
        UISystem.Instance.tournamentUI.ResetCount = Convert.ToInt32(data["arenaReset"]);
        UISystem.Instance.tournamentUI.FightCount = Convert.ToInt32(data["arenaPk"]);
        UISystem.Instance.tournamentUI.BoxReceive = Convert.ToInt32(data["arenaBoxRecv"]);
        UISystem.Instance.tournamentUI.WinCount = Convert.ToInt32(data["arenaWin"]);

        if(data.ContainsKey("nTraderBuy"))
            TraderBuyCount = Convert.ToInt32(data["nTraderBuy"]);  

        if(data.ContainsKey("nTraderReset"))
            TraderResetCount = Convert.ToInt32(data["nTraderReset"]);

        if(data.ContainsKey("nMysticBuy"))
            SecretShopBuyCount = Convert.ToInt32(data["nMysticBuy"]);

        if(data.ContainsKey("nMysticReset"))
            SecretShopResetCount = Convert.ToInt32(data["nMysticReset"]);

        if (data.ContainsKey("nFamilyShopResetCount"))
            FamilyShopResetCount = Convert.ToInt32(data["nFamilyShopResetCount"]);

        if (data.ContainsKey("nMoneyPacket"))
            Player.MoneyPacketSendCount = Convert.ToInt32(data["nMoneyPacket"]);

        if (data.ContainsKey("nShare"))
            Player.WXShareCount = Convert.ToInt32(data["nShare"]);

        // When heroPayShow is missing, the previous value and button state are kept.
        if(data.ContainsKey("heroPayShow"))
            HeroPayShow = Convert.ToInt32(data["heroPayShow"]);

        // When the key is missing these two buttons are set to false, unlike HeroPayShow, which
        // keeps its previous value.
        if(data.ContainsKey("opTotalPayShow"))
            OpTotalPayShow = Convert.ToInt32(data["opTotalPayShow"]) == 1;
        else
            OpTotalPayShow = false;

        if(data.ContainsKey("dailyPayTotalShow"))
            DailyRechargeShow = Convert.ToInt32(data["dailyPayTotalShow"]) == 1;
        else
            DailyRechargeShow = false;

        if (data.ContainsKey("nSiegePK"))
            Player.PreAttackCityFightCount = Convert.ToInt32(data["nSiegePK"]);
    }

    public static void InitSyncPetHaloData(JsonArray datas)
    {
        // Rebuilt from scratch; each array element must be a JsonObject with petID, onTime and
        // num.
        Instance.mPetHaloEffectList.Clear();
        for (int i = 0; i < datas.Count; i++)
        {
            JsonObject dataItem = datas[i] as JsonObject;
            int petId = Convert.ToInt32(dataItem["petID"]);
            long lastActiveTime = Convert.ToInt64(dataItem["onTime"]);
            int leftCount = Convert.ToInt32(dataItem["num"]);
            var halo = new PetHaloEffect();
            halo.petId = petId;
            halo.leftCount = leftCount;
            halo.lastActiveTime = lastActiveTime;
            Instance.mPetHaloEffectList.Add(halo);
        }
        if(Instance.Event_PetHaloEffectCanged != null)
        {
            Instance.Event_PetHaloEffectCanged();
        }

        // Removing before adding leaves one subscription from this method, however many times the
        // sync runs.
        GameSystem.Instance.Event_Update -= CheckHaloEffectDuration;
        GameSystem.Instance.Event_Update += CheckHaloEffectDuration;
    }

    public static void InitSyncVipGiftData(JsonArray datas)
    {
        VipGiftDict.Clear();
        var vipDatas = DataManager.GetVipDatas();
        foreach (var kv in vipDatas.dict)
        {
            // One gift per VIP level in the table, each starting as not gained.
            var gift = new VipGift(kv.Value.VIP);
            VipGiftDict.Add(kv.Value.VIP, gift);            
        }

        // Each level listed in the reply is marked gained; a level that is not in the table throws
        // KeyNotFoundException.
        foreach (JsonObject d in datas)
             VipGiftDict[Convert.ToInt32(d["vip"])].Gained = true;
    }

    public static int BuyAPYuanBaoCost()
    {
        // The price grows with purchases already made; after 2 buys the next one costs 3 ×
        // BUY_AP_PRICE_PARAM.
        return (APBuyTimes + 1) * Constant.BUY_AP_PRICE_PARAM;
    }

    public static void BuyAP(Action callback = null)
    {
        // The new AP, sync time, buy count and diamonds are applied only on CODE_OK, and the
        // callback runs only in that case.
        NetworkManager.RestoreAP(
            (data) =>
            {
                int code = Convert.ToInt32(data["code"]);
                Debug.Log(string.Format("HandleBuyAPFinish --------------- with code:{0} data:{1}", code, data));

                if (NetworkManager.CODE_OK == code)
                {
                    APFloat = Convert.ToSingle(data["newAPValue"]);
                    APLastSyncTimes = Convert.ToInt64(data["newAPTime"]);
                    APBuyTimes = Convert.ToInt32(data["buyTimes"]);
                    YuanBao = Convert.ToInt32(data["newDiamond"]);
                    if (callback != null)
                        callback();
                }
            });
    }

    public static void Update()
    {
        var cstimes = GameSystem.GetCurrentServerTime();
        // Server time is in seconds and APLastSyncTimes in milliseconds, hence the division before
        // subtracting.
        var deltaTime = cstimes - Player.APLastSyncTimes / 1000;
        // isRefreshing allows one RefreshAP request at a time; RefreshAPFinish clears it whatever
        // code comes back.
        if (!Instance.isRefreshing && deltaTime >= Constant.AP_RECOVER_INTERVAL)
        {
            Instance.isRefreshing = true;
            NetworkManager.RefreshAP(RefreshAPFinish);
        }

        // Counts down by real frame time and stops decreasing once the value is zero or below, so
        // it can end slightly negative.
        if (Player.TaxTimer > 0)
            Player.TaxTimer -= RealTime.deltaTime;

        var o = Player.GetLeftOutPKTime();
        // Raised on every Update call once the out-PK time has passed, not only once.
        if (o.TotalSeconds < 0 && Player.Instance.Event_OutPKTimeChanged != null)
            Player.Instance.Event_OutPKTimeChanged();
    }

    static void RefreshAPFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("RefreshAPFinish --------------- with code:{0} data:{1}", code, data));
        
        // Cleared before the code check, so a failed refresh is retried on the next Update that
        // finds the interval passed.
        Instance.isRefreshing = false;
        if (NetworkManager.CODE_OK == code)
        {
            Player.APFloat = Convert.ToSingle(data["lastAPValue"]);
            Player.APLastSyncTimes = Convert.ToInt64(data["lastAPTime"]);
            // Resets the game clock baseline to the server time in this reply, paired with the
            // local time it arrived.
            GameSystem.GameStartServerTime = Convert.ToInt64(data["serverTime"]);
            GameSystem.GameStartLocalTime = DateTime.Now;
        }
    }

    public static TimeSpan GetLeftOutPKTime()
    {
        // Negative once OutPKDateTime is in the past, which Update uses as its trigger.
        return Player.OutPKDateTime - DateTime.Now;
    }

    public static bool IsHeroHeadIcon(int headIconId)
    {
        // Ids are split at the ten-thousands: 20015 counts as a hero icon, and RealHeadIconId
        // gives 15.
        int t = headIconId / 10000;
        return t == 2;
    }

    public static int RealHeadIconId(int headIconId)
    {
        return headIconId % 10000;
    }

    public static void DismissFamily()
    {
        NetworkManager.DismissFamily(DismissFamilyFinish);
    }

    public static void QuitFamily()
    {
        // Quitting is refused while a hero is set in the family team storage; a dialog is shown
        // and no request is sent.
        if (GameSystem.MyFamilyTeamStorage.CurrentHero != null)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("hero_in_team_not_quit"));
        }
        else
            NetworkManager.QuitFamily(QuitFamilyFinish);
    }

    public static void RequestFamilyInfo(long chatTime, Action callback)
    {
        NetworkManager.GetFamilyInfo(chatTime, (JsonObject data) =>
            {
                int code = Convert.ToInt32(data["code"]);
                Debug.Log(string.Format("GetFamilyInfoFinish --------------- with code:{0} data:{1}", code, data));

                if (code == NetworkManager.CODE_OK)
                {
                    JsonObject info = data["info"] as JsonObject;
                    JsonArray members = data["member"] as JsonArray;
                    JsonArray chats = data["chat"] as JsonArray;
                    JsonArray pets = null;
                    if(data.ContainsKey("pets"))
                        pets = data["pets"] as JsonArray;

                    // Three cases. With no family yet, a new one is built and Event_GetFamilyInfo
                    // fires. With a different team id, the data is reloaded and the chat list is
                    // parsed with true. With the same id, the data and chat are updated in place.
                    if (Family == null)
                    {
                        Family = Family.Parse(info);
                        Family.ParseChatList(chats);
                        if (Player.Instance.Event_GetFamilyInfo != null)
                            Player.Instance.Event_GetFamilyInfo();
                    }
                    else
                        if (Family.ID != Convert.ToInt32(info["teamid"]))
                    {
                        Family.ParseData(info);
                        Family.ParseChatList(chats, true);
                    }
                    else
                    {
                        Family.ParseData(info);
                        Family.ParseChatList(chats);
                    }
                    

                    // Members are parsed again in every case; pets only when the reply contains
                    // them.
                    Family.ParseMemberList(members);

                    if (pets != null)
                        Family.ParsePetList(pets);

                    // The role comes from the member entry whose uid matches this player; if none
                    // matches, familyRole keeps its old value.
                    foreach (var m in Family.MemberList)
                    {
                        if (Instance.uid == m.uid)
                            Instance.familyRole = m.role;
                    }

                    // Assigned after the family has been parsed, so Event_FamilyLost handlers
                    // already see the new Family object.
                    FamilyId = Family.ID;

                    if (callback != null)
                        callback();
                }
            });
    }

    static void DismissFamilyFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("DismissFamilyFinish --------------- with code:{0} data:{1}", code, data));

        if (code == NetworkManager.CODE_OK)
        {
            // Clears the id, the object and the role; if the id was nonzero, the setter raises
            // Event_FamilyLost before Event_FamilyDismissed.
            FamilyId = 0;
            Family = null;
            FamilyRole = global::FamilyRole.Free;
            if (Instance.Event_FamilyDismissed != null)
                Instance.Event_FamilyDismissed();
        }
    }

    static void QuitFamilyFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("QuitFamilyFinish --------------- with code:{0} data:{1}", code, data));

        if (NetworkManager.CODE_OK == code)
        {
            // Clears the id and the object; if the id was nonzero, Event_FamilyLost fires before
            // Event_FamilyQuited.
            FamilyId = 0;
            Family = null;

            if (Instance.Event_FamilyQuited != null)
                Instance.Event_FamilyQuited();
        }
    }

    public static int GetVipLevelFromVipExp(int exp)
    {
        var vipDatas = DataManager.GetVipDatas();
        // Counts the table rows whose threshold the exp reaches, minus one. Thresholds 0, 100 and
        // 500 with exp 150 give 1, and exp below every threshold returns -1. The count equals the
        // level when thresholds rise with level.
        int vipLevel = -1;
        for (int i = 0; i < vipDatas.list.Count; ++i)
        {
            if (exp >= vipDatas.list[i].VIPExp)
                vipLevel++;
        }
        return vipLevel;
    }

    public static bool HasRechargeLimitTimeReward
    {
        // tLimitTimeReward is in milliseconds, so server seconds are scaled up before comparing.
        get { return Instance.tLimitTimeReward > (long)(GameSystem.GetCurrentServerTime() * 1000); }
    }

    public static bool HasLimitedDiscountReward
    {
        // Creation time is scaled from milliseconds to seconds; true while now is less than 259200
        // seconds after creation.
        get { return (int)(CreateTime * 0.001 + 259200 - GameSystem.GetCurrentServerTime()) > 0; }
    }

    public static int CanGainGiftBagRechargeId
    {
        get {
            // Returns the first pay id, in dictionary enumeration order, whose reward has not been
            // received, or 0 when every reward has been received.
            foreach (KeyValuePair<int, bool> kv in Instance.payGiftIds)
            {
                if (kv.Value == false)
                    return kv.Key;
            }
            return 0;
        }
    }

    public static int CanBuyGiftBagRechargeId
    {
        get
        {
            // No new bag is offered while any bought bag still has an unreceived reward.
            foreach (KeyValuePair<int, bool> kv in Instance.payGiftIds)
            {
                if (kv.Value == false)
                    return 0;
            }

            // Otherwise offers the lowest id in the inclusive ID_1 to ID_3 range not yet in the
            // dictionary, and 0 once all of them are present.
            for (int i = Constant.NEW_PLAYER_GIFT_BAG_RECHARGE_ID_1; i <= Constant.NEW_PLAYER_GIFT_BAG_RECHARGE_ID_3; i++)
            {
                if (Instance.payGiftIds.ContainsKey(i))
                    continue;
                else
                    return i;
            }
            return 0;
        }
    }

    public static bool IsGiftBagRechargeId(int rechargeId)
    {
        // Equivalent to an inclusive range check between the first and third gift-bag ids.
        for (int i = Constant.NEW_PLAYER_GIFT_BAG_RECHARGE_ID_1; i <= Constant.NEW_PLAYER_GIFT_BAG_RECHARGE_ID_3; i++)
        {
            if (rechargeId == i)
                return true;
        }
        return false;
    }

    public static void RenewTotalFightingPower()
    {
        int fighting = 0;
        // Sums the invade-storage fighting power of each soldier type keyed in
        // newNormalPkSoldiers; each key must exist in GameSystem.Soldiers.
        foreach (var soldier in GameSystem.newNormalPkSoldiers)
        {
            fighting += GameSystem.Soldiers[soldier.Key].InvadeSoldierStorage.FightingPower;
        }

        Instance.totalFightingPower = fighting;

        if (Instance.Event_TotalFightingPowerChanged != null)
            Instance.Event_TotalFightingPowerChanged();
    }

    /// <summary>
    /// The hero argument is ignored; this overload lets the recompute be attached wherever a
    /// delegate taking a Hero is expected.
    /// </summary>
    public static void RenewTotalFightingPower(Hero h)
    {
        RenewTotalFightingPower();
    }

    public static void GainShareWXReward()
    {
        // Sends the request only while no share has been recorded; the success callback sets the
        // count to 1, which blocks further requests.
        if (WXShareCount == 0)
        {
            NetworkManager.GainShareWXReward(GainShareWXRewardCallback);
        }
    }

    private static void GainShareWXRewardCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GainShareWXRewardCallback --------------- with code:{0} data:{1}", code, data));

        if (NetworkManager.CODE_OK == code)
        {
            WXShareCount = 1;
            var reward = data["reward"] as JsonObject;
            UISystem.ShowRewardDialog(LocalizationTool.GetText("share_success"), 
                LocalizationTool.GetText("confirm"), 
                ItemHelper.ReceiveItems(reward, false, false), 
                false);
        }
    }

    public static RelationshipType CheckRelationship(int playerId)
    {
        // This player is self. Without a family, or with the family not loaded yet, anyone else is
        // an enemy. Otherwise family members are colleagues.
        if (playerId == UID)
            return RelationshipType.self;
        else
        {
            if (FamilyId == 0)
                return RelationshipType.enemy;
            else
            {
                if (Family != null)
                    return Family.ContainsPlayer(playerId) ? RelationshipType.colleague : RelationshipType.enemy;
                else
                    return RelationshipType.enemy;
            }            
        }
    }

    public static void SubmitUserInfoToAGame(int sceneId)
    {
        // Nothing is submitted until the player has entered the game at least once.
        if (NetworkManager.Instance.neverEnterGame)
            return;

        string userInfo = MakeUserInfoText(sceneId);
        AndroidInterfaces.CallSubmitUserInfo(userInfo);
    }

    public static void SubmitCachedUserInfoToAgame(int sceneId)
    {
        // Same guard and same payload; only the Android call differs.
        if (NetworkManager.Instance.neverEnterGame)
            return;

        string userInfo = MakeUserInfoText(sceneId);
        AndroidInterfaces.CallSubmitCachedUserInfo(userInfo);
    }

    static string MakeUserInfoText(int sceneId)
    {
        JsonObject userInfo = new JsonObject();
        userInfo["sceneValue"] = sceneId;
        userInfo["ingot"] = YuanBao;
        userInfo["playerId"] = UID;

        // A missing faction or player name is sent as the string 0, and playerLevel never goes
        // below 1.
        if (Family != null)
            userInfo["factionName"] = Family.Name;
        else
            userInfo["factionName"] = "0";

        userInfo["vipLevel"] = Vip;
        userInfo["serverId"] = ServerId;
        userInfo["serverName"] = ServerName;

        if (City.CityLevel > 0)
            userInfo["playerLevel"] = City.CityLevel;
        else
            userInfo["playerLevel"] = 1;

        if (Player.PlayerName != string.Empty)                
            userInfo["playerName"] = PlayerName;
        else
            userInfo["playerName"] = "0";

        // Creation time is converted from milliseconds to whole seconds and sent as a string.
        userInfo["roleCTime"] = (Instance.createTime / 1000).ToString();
        userInfo["campId"] = "0";
        userInfo["roleSex"] = "0";
        userInfo["careerId"] = "0";
        userInfo["experience"] = "0";
        userInfo["coin"] = GameSystem.Resources[ResourceId.Gold];        
        userInfo["payment"] = RechargeTotal;

        // Extra fields are added only for this channel name; roleSex and factionName set above are
        // overwritten here.
        if (NetworkManager.GetChannelName() == "a-qihoo")
        {
            //360益智接入所需内容
            userInfo["professionid"] = "0";
            userInfo["profession"] = "无";
            userInfo["roleSex"] = "无";
            userInfo["professionroleid"] = "无";
            userInfo["professionrolename"] = "无";
            userInfo["power"] = TotalFightingPower;
            userInfo["partyid"] = FamilyId;
            userInfo["factionName"] = Family != null ? Family.Name : "无";
            // 1 for owner or vice owner, 0 for any other role.
            userInfo["partyroleid"] = FamilyRole == global::FamilyRole.Owner || FamilyRole == global::FamilyRole.ViceOwner ? 1 : 0;

            if (FamilyRole == global::FamilyRole.Owner)
                userInfo["partyrolename"] = "族长";
            else if (FamilyRole == global::FamilyRole.ViceOwner)
                userInfo["partyrolename"] = "副族长";
            else if (FamilyRole == global::FamilyRole.Member)
                userInfo["partyrolename"] = "成员";
            else
                userInfo["partyrolename"] = "无";

            userInfo["friendlist"] = "无";
            userInfo["ranking"] = "无";
        }

        // Serialized by hand, so every value is written as a quoted string, for example
        // {"sceneValue":"3","ingot":"50"}. The flag puts a comma before every entry except the
        // first.
        string userInfoText = "{";
        bool flag = false;
        foreach (KeyValuePair<string, object> kv in userInfo)
        {
            if (flag)
                userInfoText += ",";
            if (!flag)
                flag = true;
            userInfoText += string.Format("\"{0}\":\"{1}\"", kv.Key, kv.Value);
        }
        userInfoText += "}";

        Debug.LogWarning("userInfo.ToString() : " + userInfoText);

        return userInfoText;
    }

    public static void RenewHaloEffectList(int petId, int leftCount, long lastActiveTime = -1)
    {
        PetHaloEffect currentEffect = null;
        int index = -1;
        // Linear search by petId; only the first matching entry is used.
        for(int i = 0; i < Instance.mPetHaloEffectList.Count; i ++)
        {
            if (Instance.mPetHaloEffectList[i].petId == petId)
            {
                currentEffect = Instance.mPetHaloEffectList[i];
                index = i;
                break;
            }
        }

        if (currentEffect != null)
        {
            currentEffect.leftCount = leftCount;
            // A non-positive lastActiveTime keeps the stored activation time, so callers can
            // update the count alone.
            if (lastActiveTime > 0)
                currentEffect.lastActiveTime = lastActiveTime;
            // Expired when activation time plus FAMILY_PET_HALO_DURATION hours in milliseconds is
            // earlier than server time; a duration of 2 adds 7,200,000 ms. The 1000L makes the
            // final product a long.
            if (currentEffect.lastActiveTime + Constant.FAMILY_PET_HALO_DURATION * 3600 * 1000L <
                GameSystem.GetCurrentServerTimeLong()) 
            {
                Instance.mPetHaloEffectList.RemoveAt(index);
            }
        }
        else if(lastActiveTime > 0 && leftCount > 0)
        {
            // An unknown pet is added only with a real activation time and a positive count;
            // otherwise the call just raises the event.
            currentEffect = new PetHaloEffect();
            currentEffect.petId = petId;
            currentEffect.leftCount = leftCount;
            currentEffect.lastActiveTime = lastActiveTime;
            Instance.mPetHaloEffectList.Add(currentEffect);
        }

        // Raised on every call, even when the list did not change.
        if (Instance.Event_PetHaloEffectCanged != null)
            Instance.Event_PetHaloEffectCanged();
    }

    public static void CheckHaloEffectDuration()
    {
        // Runs only on every 60th frame, and relies on InitSyncPetHaloData having hooked it to
        // Event_Update.
        if (Time.frameCount % 60 == 0)
        {
            List<int> expireList = new List<int>();
            for (int i = 0; i < Instance.mPetHaloEffectList.Count; i++)
            {
                if (Instance.mPetHaloEffectList[i].lastActiveTime +
                    Constant.FAMILY_PET_HALO_DURATION * 3600 * 1000L <
                    GameSystem.GetCurrentServerTimeLong()) 
                {
                    expireList.Add(i);
                }
            }

            // Indices were collected in ascending order, so each removal shifts later ones down by
            // one. For expired [1, 3], index 1 is removed first, then 3 - 1 = 2.
            int index = 0;
            for (int i = 0; i < expireList.Count; i++) 
            {
                Instance.mPetHaloEffectList.RemoveAt(expireList[i] - index);
                index++;
            }

            // The event fires only when at least one entry was removed.
            if (index > 0 && Instance.Event_PetHaloEffectCanged != null)
                Instance.Event_PetHaloEffectCanged();
        }
    }

    public static void RemoveAllHaloEffect()
    {
        // Empties the list and always notifies, even if it was already empty.
        Instance.mPetHaloEffectList.Clear();

        if (Instance.Event_PetHaloEffectCanged != null)
            Instance.Event_PetHaloEffectCanged();
    }
}
