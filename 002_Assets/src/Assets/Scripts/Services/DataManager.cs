/*
 * Loads the game's configuration tables from asset bundles through AssetManager.LoadData and
 * caches each one in a static field, so a table is read from its bundle once and then shared for
 * the rest of the session. Each table has a getter that loads it while its field is still null,
 * and usually a lookup that calls that getter first and then reads the table's dict by id, level
 * or quality. Most lookups return null for a missing key, but a few index the dictionary directly
 * and throw instead. Building-level, army-training and pet-growth tables are cached per id in
 * dictionaries, and several faction tables are reloaded on every call or whenever the battle id
 * changes. Recharge data is the one table fetched from the server through NetworkManager, and the
 * local RechargeDatas bundle is used as a fallback when the reply code is not CODE_OK.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SLGSanGuo.DataClass;
using SimpleJson;



/// <summary>
/// Every field and method here is static, so there is no instance to create. Each cached table is
/// shared by all callers for the life of the process, and replacing a field affects every later
/// lookup.
/// </summary>
public class DataManager
{
    /// <summary>
    /// 文本数据加载完成监听
    /// </summary>
    public static System.Action Event_TextData_Loaded;
    #region 数据的获取
    /// <summary>
    /// Filled either from outside through SetTextDatas or lazily by GetTextDatas. GetTextData reads
    /// this field directly after its load attempt, so whichever path last assigned it decides what
    /// text lookups see.
    /// </summary>
    private static TextDatas textDatas;
    /// <summary>
    /// 设置构建文本数据
    /// </summary>
    public static void SetTextDatas(TextDatas textDatas)
    {
        // Replaces the cached table outright and does not merge it. Passing null empties the
        // cache, so the next GetTextDatas or GetTextData call reloads from the TextDatas bundle.
        DataManager.textDatas = textDatas;
    }
    /// <summary>
    /// 获取文本数据
    /// </summary>
    public static TextDatas GetTextDatas(bool force = false)
    {
        // With force set, the bundle is read again even when a table is cached. The field then
        // takes whatever comes back, including null if the load or the cast fails, and that drops
        // the previous table.
        if (textDatas == null || force)
        {
            // The as cast yields null when the loaded object is not a TextDatas. The field then
            // stays null and the next call tries the load again instead of caching a failure.
            textDatas = (AssetManager.LoadData("TextDatas.unity3d", "TextDatas")) as TextDatas;
        }
        return textDatas;
    }
    /// <summary>
    /// 根据ID获取文本数据
    /// </summary>
    public static TextData GetTextData(string key)
    {
        if (textDatas == null)
        {
            // The return value is ignored because the call fills the static field as a side
            // effect. The code below reads the field, not a local.
            GetTextDatas();
        }
        TextData textData = null;
        // Unlike the bundle-backed id lookups further down, this one checks that the load produced
        // a table. A missing bundle or a missing key both end in a null result rather than an
        // exception.
        if (textDatas != null)
            textDatas.dict.TryGetValue(key, out textData);
        return textData;
    }
    /// <summary>
    /// 文本数据是否已经加载
    /// </summary>
    public static bool textDataLoaded = false;

    private static WorkerDatas workerDatas;
    /// <summary>
    /// 获取劳动者数据
    /// </summary>
    public static WorkerDatas GetWorkerDatas()
    {
        // A null field is the only sign of "not loaded", so if the load keeps failing, each call
        // reaches AssetManager again. Every single-table getter below follows this same load-once
        // rule.
        if (workerDatas == null)
        {
            workerDatas = (AssetManager.LoadData("WorkerDatas.unity3d", "WorkerDatas")) as WorkerDatas;
        }
        return workerDatas;
    }
    /// <summary>
    /// 获取劳动者数据
    /// </summary>
    public static WorkerData GetWorkerData(int id)
    {
        if (workerDatas == null)
        {
            GetWorkerDatas();
        }
        WorkerData workerData = null;
        // TryGetValue leaves workerData null when the id is absent, so an unknown id returns null.
        // The table itself is dereferenced without a null check, so if the load gave nothing, this
        // line throws a NullReferenceException. Most id lookups below share this shape.
        workerDatas.dict.TryGetValue(id, out workerData);
        return workerData;
    }

    private static HeroDatas heroDatas;
    /// <summary>
    /// 获取武将数据
    /// </summary>
    public static HeroDatas GetHeroDatas()
    {
        if (heroDatas == null)
        {
            // Hero-related tables use bundle paths under the Hero/ prefix. The asset name passed
            // as the second argument omits that prefix.
            heroDatas = (AssetManager.LoadData("Hero/HeroDatas.unity3d", "HeroDatas")) as HeroDatas;
        }
        return heroDatas;
    }
    /// <summary>
    /// 根据ID获取武将数据
    /// </summary>
    public static HeroData GetHeroData(int id)
    {
        if (heroDatas == null)
        {
            GetHeroDatas();
        }
        HeroData heroData = null;
        heroDatas.dict.TryGetValue(id, out heroData);
        return heroData;
    }

    private static HeroUpgradeDatas heroUpgradeDatas;
    /// <summary>
    /// 获取武将升级数据
    /// </summary>
    public static HeroUpgradeDatas GetHeroUpgradeDatas()
    {
        if (heroUpgradeDatas == null)
        {
            heroUpgradeDatas = (AssetManager.LoadData("Hero/HeroUpgradeDatas.unity3d", "HeroUpgradeDatas")) as HeroUpgradeDatas;
        }
        return heroUpgradeDatas;
    }
    /// <summary>
    /// 根据等级获取武将升级数据
    /// </summary>
    public static HeroUpgradeData GetHeroUpgradeData(int level)
    {
        if (heroUpgradeDatas == null)
        {
            GetHeroUpgradeDatas();
        }
        HeroUpgradeData heroUpgradeData = null;
        // The table is keyed by hero level, not by hero id. For example, GetHeroUpgradeData(5)
        // returns the row stored under key 5, or null if there is none.
        heroUpgradeDatas.dict.TryGetValue(level, out heroUpgradeData);
        return heroUpgradeData;
    }

    private static HeroEvolutionDatas heroEvolutionDatas;
    /// <summary>
    /// 获取武将突破数据
    /// </summary>
    public static HeroEvolutionDatas GetHeroEvolutionDatas()
    {
        if (heroEvolutionDatas == null)
        {
            heroEvolutionDatas = (AssetManager.LoadData("Hero/HeroEvolutionDatas.unity3d", "HeroEvolutionDatas")) as HeroEvolutionDatas;
        }
        return heroEvolutionDatas;
    }
    /// <summary>
    /// 根据等级获取武将突破数据
    /// </summary>
    public static HeroEvolutionData GetHeroEvolutionData(Hero hero)
    {
        if (heroEvolutionDatas == null)
        {
            GetHeroEvolutionDatas();
        }
        // The table is scanned in list order because the match needs two fields, quality and
        // evolution level, and dict offers no such key. The cost grows with the table size on
        // every call.
        foreach (HeroEvolutionData data in heroEvolutionDatas.list)
        {
            // Quality comes from the hero's static HeroData and level from hero.ELevel. For a hero
            // of quality 3 at ELevel 2, the first row with Quality 3 and Level 2 is returned, and
            // any later duplicate rows are never reached.
            if (data.Quality == hero.HeroData.Quality && data.Level == hero.ELevel)
            {
                return data;
            }
        }
        // Returned when no row pairs this quality with this evolution level, for example when
        // ELevel is past the last row defined for that quality.
        return null;
    }

    private static SoulResolveDatas soulResolveDatas;
    /// <summary>
    /// 获取武将分解武魂的数据
    /// </summary>
    public static SoulResolveDatas GetSoulResolveDatas()
    {
        if (soulResolveDatas == null)
        {
            soulResolveDatas = (AssetManager.LoadData("Hero/SoulResolveDatas.unity3d", "SoulResolveDatas")) as SoulResolveDatas;
        }
        return soulResolveDatas;
    }
    /// <summary>
    /// 根据品质获取武将分解武魂的数据
    /// </summary>
    public static SoulResolveData GetSoulResolveData(int quality)
    {
        if (soulResolveDatas == null)
        {
            GetSoulResolveDatas();
        }
        // This lookup uses the dictionary indexer, not TryGetValue. A quality with no row throws
        // KeyNotFoundException instead of returning null, so callers must pass only qualities
        // present in the table.
        return soulResolveDatas.dict[quality];
    }

    private static HeroTrainDatas heroTrainDatas;
    /// <summary>
    /// 获取武将培养数据
    /// </summary>
    public static HeroTrainDatas GetHeroTrainDatas()
    {
        if (heroTrainDatas == null)
        {
            heroTrainDatas = (AssetManager.LoadData("Hero/HeroTrainDatas.unity3d", "HeroTrainDatas")) as HeroTrainDatas;
        }
        return heroTrainDatas;
    }
    /// <summary>
    /// 根据等级获取武将培养数据
    /// </summary>
    public static HeroTrainData GetHeroTrainData(int level)
    {
        if (heroTrainDatas == null)
        {
            GetHeroTrainDatas();
        }
        HeroTrainData heroTrainData = null;
        // Keyed by training level. An absent level returns null.
        heroTrainDatas.dict.TryGetValue(level, out heroTrainData);
        return heroTrainData;
    }
    /// <summary>
    /// 获取武将等级上限
    /// </summary>
    public static int GetHeroMaxLevel()
    {
        // Loads the hero upgrade table, which is the same cache GetHeroUpgradeData uses, so
        // calling either one first fills it for both.
        if (heroUpgradeDatas == null)
        {
            GetHeroUpgradeDatas();
        }
        // The result is the number of rows, not the largest key. If the table holds rows for
        // levels 1 to 80, this returns 80. If a level were skipped, the count would fall one short
        // of the highest level.
        return heroUpgradeDatas.dict.Count;
    }
   

    private static SoldierDatas soldierDatas;
    /// <summary>
    /// 获取兵种数据
    /// </summary>
    public static SoldierDatas GetSoldierDatas()
    {
        if (soldierDatas == null)
        {
            soldierDatas = (AssetManager.LoadData("SoldierDatas.unity3d", "SoldierDatas")) as SoldierDatas;
        }
        return soldierDatas;
    }
    /// <summary>
    /// 根据ID获取兵种数据
    /// </summary>
    public static SoldierData GetSoldierData(int id)
    {
        if (soldierDatas == null)
        {
            GetSoldierDatas();
        }
        SoldierData soldierData = null;
        soldierDatas.dict.TryGetValue(id, out soldierData);
        return soldierData;
    }

    private static BuildingDatas buildingDatas;
    /// <summary>
    /// 获取建筑数据
    /// </summary>
    public static BuildingDatas GetBuildingDatas()
    {
        if (buildingDatas == null)
        {
            buildingDatas = (AssetManager.LoadData("BuildingDatas.unity3d", "BuildingDatas")) as BuildingDatas;
        }
        return buildingDatas;
    }
    /// <summary>
    /// 根据ID获取建筑数据
    /// </summary>
    public static BuildingData GetBuildingData(int id)
    {
        if (buildingDatas == null)
        {
            GetBuildingDatas();
        }
        BuildingData buildingData = null;
        buildingDatas.dict.TryGetValue(id, out buildingData);
        return buildingData;
    }
    /// <summary>
    /// Holds one table per building id, because each building's level data lives in its own bundle.
    /// The dictionary starts empty and only grows, and no entry is ever removed.
    /// </summary>
    private static Dictionary<int, BuildingLevelDatas> buildingLevelDatas = new Dictionary<int, BuildingLevelDatas>();
    /// <summary>
    /// 根据建造ID获取建造数据
    /// </summary>
    public static BuildingLevelDatas GetBuildingLevelDatas(int id)
    {


        // ContainsKey, not a null check, decides whether to load. Once an id has been tried, its
        // entry stays, even when that entry is null.
        if (!buildingLevelDatas.ContainsKey(id))
        {
            // For id 3 this loads bundle "BuildingLevelData/BuildingLevelDatas_3.unity3d" and
            // asset "BuildingLevelDatas_3". If the cast fails, null is stored under 3 and later
            // calls return that null without retrying.
            buildingLevelDatas.Add(id, AssetManager.LoadData(string.Format("BuildingLevelData/BuildingLevelDatas_{0}.unity3d", id), string.Format("BuildingLevelDatas_{0}", id)) as BuildingLevelDatas);
        }

        // Always succeeds, because the entry was added just above if it was missing. The value may
        // still be null.
        return buildingLevelDatas[id];
    }
    /// <summary>
    /// Per-id cache for army training tables, built the same way as the building level cache: one
    /// bundle per id, filled on first request.
    /// </summary>
    private static Dictionary<int, ArmyTrainDatas> armyTrainDatas = new Dictionary<int, ArmyTrainDatas>();
    /// <summary>
    /// 根据ID获取练兵数据
    /// </summary>
    public static ArmyTrainDatas GetArmyTrainDatas(int id)
    {


        if (!armyTrainDatas.ContainsKey(id))
        {
            // For id 2 this loads bundle "ArmyTrainData/ArmyTrainDatas_2.unity3d" and asset
            // "ArmyTrainDatas_2". A null result is cached like any other value.
            armyTrainDatas.Add(id, AssetManager.LoadData(string.Format("ArmyTrainData/ArmyTrainDatas_{0}.unity3d", id), string.Format("ArmyTrainDatas_{0}", id)) as ArmyTrainDatas);
        }

        return armyTrainDatas[id];
    }

    private static CityLevelDatas cityLevelDatas;
    /// <summary>
    /// 获取城池各等级数据
    /// </summary>
    public static CityLevelDatas GetCityLevelDatas()
    {
        if (cityLevelDatas == null)
        {
            cityLevelDatas = (AssetManager.LoadData("CityLevelDatas.unity3d", "CityLevelDatas")) as CityLevelDatas;
        }
        return cityLevelDatas;

    }
    /// <summary>
    /// 根据等级获取城池某个等级数据
    /// </summary>
    public static CityLevelData GetCityLevelData(int level)
    {
        if (cityLevelDatas == null)
        {
            GetCityLevelDatas();
        }
        CityLevelData cityLevelData = null;
        // Keyed by city level. A level outside the table returns null.
        cityLevelDatas.dict.TryGetValue(level, out cityLevelData);
        return cityLevelData;
    }

    private static ResourceDatas resourceDatas;
    /// <summary>
    /// 获取资源数据
    /// </summary>
    public static ResourceDatas GetResourceDatas()
    {
        if (resourceDatas == null)
        {
            resourceDatas = (AssetManager.LoadData("ResourceDatas.unity3d", "ResourceDatas")) as ResourceDatas;
        }
        return resourceDatas;
    }
    /// <summary>
    /// 根据ID获取资源数据
    /// </summary>
    public static ResourceData GetResourceData(int id)
    {
        if (resourceDatas == null)
        {
            GetResourceDatas();
        }
        ResourceData resourceData = null;
        resourceDatas.dict.TryGetValue(id, out resourceData);
        return resourceData;
    }

    // 道具数据
    private static PropDatas propDatas;

    /// <summary>
    /// 获取道具数据
    /// </summary>
    public static PropDatas GetPropDatas()
    {
        if (propDatas == null)
        {
            propDatas = AssetManager.LoadData("PropDatas.unity3d", "Propdatas") as PropDatas;
        }
        return propDatas;
    }

    /// <summary>
    /// 根据id获取道具数据
    /// </summary>
    public static PropData GetPropData(int id)
    {
        if (propDatas == null)
        {
            GetPropDatas();
        }
        PropData propData = null;
        propDatas.dict.TryGetValue(id, out propData);
        return propData;
    }

    //贸易商数据
    private static TraderDatas traderDatas;
    /// <summary>
    /// 获取贸易商数据
    /// </summary>
    public static TraderDatas GetTraderDatas()
    {
        if (traderDatas == null)
        {
            traderDatas = AssetManager.LoadData("Shop/TraderDatas.unity3d", "TraderDatas") as TraderDatas;
        }
        return traderDatas;
    }

    /// <summary>
    /// 根据id获取贸易商数据
    /// </summary>
    public static TraderData GetTraderData(int id)
    {
        if (traderDatas == null)
        {
            GetTraderDatas();
        }
        TraderData traderData = null;
        traderDatas.dict.TryGetValue(id, out traderData);
        return traderData;
    }

    //秘密商店
    private static SecretShopDatas secretDatas;
    /// <summary>
    /// 获取秘密商店数据
    /// </summary>
    public static SecretShopDatas GetSecretShopDatas()
    {
        if (secretDatas == null)
        {
            secretDatas = AssetManager.LoadData("Shop/SecretShopDatas.unity3d", "SecretShopDatas") as SecretShopDatas;
        }
        return secretDatas;
    }

    /// <summary>
    /// 根据id获取秘密商店数据
    /// </summary>
    public static SecretShopData GetSecretShopData(int id)
    {
        if (secretDatas == null)
        {
            GetSecretShopDatas();
        }
        // The local name is reused from the trader lookup, but it holds a SecretShopData found by
        // id.
        SecretShopData traderData = null;
        secretDatas.dict.TryGetValue(id, out traderData);
        return traderData;
    }

    //军团商店
    private static FamilyMarketDatas familyMarketDatas;
    /// <summary>
    /// 获取军团商店数据
    /// </summary>
    public static FamilyMarketDatas GetFamilyMarketDatas()
    {
        if (familyMarketDatas == null)
        {
            familyMarketDatas = AssetManager.LoadData("Shop/FamilyMarketDatas.unity3d", "FamilyMarketDatas") as FamilyMarketDatas;
        }
        return familyMarketDatas;
    }

    /// <summary>
    /// 根据id获取军团商店数据
    /// </summary>
    public static FamilyMarketData GetFamilyMarketData(int id)
    {
        if (familyMarketDatas == null)
        {
            GetFamilyMarketDatas();
        }
        // Same naming as above. The value is the family market row for this id, or null when the
        // id is absent.
        FamilyMarketData traderData = null;
        familyMarketDatas.dict.TryGetValue(id, out traderData);
        return traderData;
    }

    private static AttackCityRewardDatas attackCityRewardDatas;
    /// <summary>
    /// 获取攻城奖励数据
    /// </summary>
    public static AttackCityRewardDatas GetAttackCityRewardDatas()
    {
        if (attackCityRewardDatas == null)
        {
            attackCityRewardDatas = (AssetManager.LoadData("AttackCityRewardDatas.unity3d", "AttackCityRewardDatas")) as AttackCityRewardDatas;
        }
        return attackCityRewardDatas;
    }
    /// <summary>
    /// 根据ID获取攻城奖励数据
    /// </summary>
    public static AttackCityRewardData GetAttackCityRewardData(int id)
    {
        if (attackCityRewardDatas == null)
        {
            GetAttackCityRewardDatas();
        }
        AttackCityRewardData attackCityRewardData = null;
        attackCityRewardDatas.dict.TryGetValue(id, out attackCityRewardData);
        return attackCityRewardData;
    }

    private static OnlineRewardDatas onlineRewardDatas;
    /// <summary>
    /// 获取挂机活动数据
    /// </summary>
    public static OnlineRewardDatas GetOnlineRewardDatas()
    {
        if (onlineRewardDatas == null)
        {
            onlineRewardDatas = (AssetManager.LoadData("Activity/OnlineRewardDatas.unity3d", "OnlineRewardDatas")) as OnlineRewardDatas;
        }
        return onlineRewardDatas;
    }
    /// <summary>
    /// 根据ID获取挂机活动数据
    /// </summary>
    public static OnlineRewardData GetOnlineRewardData(int id)
    {
        if (onlineRewardDatas == null)
        {
            GetOnlineRewardDatas();
        }
        OnlineRewardData onlineRewardData = null;
        onlineRewardDatas.dict.TryGetValue(id, out onlineRewardData);
        return onlineRewardData;
    }


    private static GrowFundDatas growFundDatas;
    /// <summary>
    /// 获取成长基金活动数据
    /// </summary>
    public static GrowFundDatas GetGrowFundDatas()
    {
        if (growFundDatas == null)
        {
            growFundDatas = (AssetManager.LoadData("Activity/GrowFundDatas.unity3d", "GrowFundDatas")) as GrowFundDatas;
        }
        return growFundDatas;
    }
    /// <summary>
    /// 根据ID获取成长基金数据
    /// </summary>
    public static GrowFundData GetGrowFundData(int id)
    {
        if (growFundDatas == null)
        {
            GetGrowFundDatas();
        }
        GrowFundData growFundData = null;
        growFundDatas.dict.TryGetValue(id, out growFundData);
        return growFundData;
    }


    private static EventDatas eventDatas;
    /// <summary>
    /// 获取随机事件数据
    /// </summary>
    public static EventDatas GetEventDatas()
    {
        if (eventDatas == null)
        {
            eventDatas = (AssetManager.LoadData("EventDatas.unity3d", "EventDatas")) as EventDatas;
        }
        return eventDatas;
    }
    /// <summary>
    /// 根据ID获取随机事件数据
    /// </summary>
    public static EventData GetEventData(int id)
    {
        if (eventDatas == null)
        {
            GetEventDatas();
        }
        EventData eventData = null;
        eventDatas.dict.TryGetValue(id, out eventData);
        return eventData;
    }

    /// <summary>
    /// 根据随机事件的类型，获取随机事件数据
    /// </summary>
    public static EventData GetEventData(RandomEventType eventType)
    {
        if (eventDatas == null)
        {
            GetEventDatas();
        }
        // There is no dictionary keyed by event type, so the list is scanned and the first row
        // whose Event field equals the enum's integer value wins.
        foreach (EventData eventData in eventDatas.list)
        {
            // The enum is compared by its underlying int. A RandomEventType whose value is 4
            // matches the first row with Event == 4.
            if (eventData.Event == (int)eventType)
            {
                return eventData;
            }
        }
        // Returned when no row carries this event type.
        return null;
    }


    private static SkillDatas skillDatas;
    /// <summary>
    /// 获取技能数据
    /// </summary>
    public static SkillDatas GetSkillDatas()
    {
        if (skillDatas == null)
        {
            skillDatas = (AssetManager.LoadData("Hero/SkillDatas.unity3d", "SkillDatas")) as SkillDatas;
        }
        return skillDatas;
    }
    /// <summary>
    /// 根据ID获取技能数据
    /// </summary>
    public static SkillData GetSkillData(int id)
    {
        if (skillDatas == null)
        {
            GetSkillDatas();
        }
        SkillData skillData = null;
        skillDatas.dict.TryGetValue(id, out skillData);
        return skillData;
    }

    private static SoldierSkillDatas soldierSkillDatas;
    /// <summary>
    /// 获取兵种技能数据
    /// </summary>
    public static SoldierSkillDatas GetSoldierSkillDatas()
    {
        if (soldierSkillDatas == null)
        {
            soldierSkillDatas = (AssetManager.LoadData("SoldierSkillDatas.unity3d", "SoldierSkillDatas")) as SoldierSkillDatas;
        }
        return soldierSkillDatas;
    }
    /// <summary>
    /// 根据ID获取兵种技能数据
    /// </summary>
    public static SoldierSkillData GetSoldierSkillData(int id)
    {
        if (soldierSkillDatas == null)
        {
            GetSoldierSkillDatas();
        }
        SoldierSkillData soldierSkillData = null;
        soldierSkillDatas.dict.TryGetValue(id, out soldierSkillData);
        return soldierSkillData;
    }

    private static AcademyDatas academyDatas;
    /// <summary>
    /// 获取书院数据
    /// </summary>
    public static AcademyDatas GetAcademyDatas()
    {
        if (academyDatas == null)
        {
            academyDatas = (AssetManager.LoadData("AcademyDatas.unity3d", "AcademyDatas")) as AcademyDatas;
        }
        return academyDatas;
    }
    
    /// <summary>
    /// 通过兵种来 获取书院的数据  hero.soldier
    /// return 如果为空 那么此兵种不需要学习任何技能
    /// </summary>
    private static Dictionary<SoldierId, List<AcademyData>> soldierIdToAcademyDatas;
    /// <summary>
    /// Builds a grouping of academy rows by soldier type on first use, then answers from that
    /// grouping. This lets callers get every row for one soldier without scanning the whole table
    /// each time.
    /// </summary>
    public static List<AcademyData> GetAcademyDatasWithSoldierID(SoldierId id)
    {
        
        // The grouping is built only once. Later changes to the academyDatas field, or a reload,
        // do not rebuild it.
        if (soldierIdToAcademyDatas == null)
        {
            soldierIdToAcademyDatas = new Dictionary<SoldierId, List<AcademyData>>();

            // GetAcademyDatas fills academyDatas if needed. The result is used through a local, so
            // if the load fails, ads is null and reading List throws.
            AcademyDatas ads = DataManager.GetAcademyDatas();
            // The walk goes in table order, so each soldier's list keeps the rows in the order the
            // table stores them.
            for (int i = 0; i < ads.List.Count; i++)
            {
                // Soldier is stored as an int in the row and cast to SoldierId to form the key.
                // Rows for soldiers 1, 2, 1 end up as two keys, with key 1 holding two rows in
                // that order.
                if (soldierIdToAcademyDatas.ContainsKey((SoldierId)ads.List[i].Soldier))
                {
                    soldierIdToAcademyDatas[(SoldierId)ads.List[i].Soldier].Add(ads.List[i]);
                }
                else
                {
                    // The first row for a soldier creates its list. The row is then added on the
                    // next step, the same as in the branch above.
                    soldierIdToAcademyDatas[(SoldierId)ads.List[i].Soldier] = new List<AcademyData>();
                    soldierIdToAcademyDatas[(SoldierId)ads.List[i].Soldier].Add(ads.List[i]);
                }
            }
        }

        List<AcademyData> list = null;
        // A soldier type with no rows is not a key, so list stays null.
        soldierIdToAcademyDatas.TryGetValue(id, out list);
        return list;
    }
    
    /// <summary>
    /// 根据等级获取书院数据
    /// </summary>
    public static AcademyData GetAcademyData(int academyLevel)
    {
        if (academyDatas == null)
        {
            GetAcademyDatas();
        }
        // This lookup is keyed by academy level, while the grouping above is keyed by soldier, so
        // the two read different keys of the same table.
        AcademyData academyData = null;
        academyDatas.dict.TryGetValue(academyLevel, out academyData);
        return academyData;
    }

    /// <summary>
    /// 获取NPC城
    /// </summary>
    private static NPCCityDatas npcCityDatas;
    public static NPCCityDatas GetNPCCityDatas()
    {
        if (npcCityDatas == null)
        {
            npcCityDatas = (AssetManager.LoadData("NPCCityDatas.unity3d", "NPCCityDatas")) as NPCCityDatas;
        }
        return npcCityDatas;
    }
    /// <summary>
    /// 根据ID获取NPC城
    /// </summary>
    public static NPCCityData GetNPCCityData(int id)
    {
        if (npcCityDatas == null)
        {
            GetNPCCityDatas();
        }
        NPCCityData npcCityData = null;
        npcCityDatas.dict.TryGetValue(id, out npcCityData);
        return npcCityData;
    }

    private static TutorialDatas tutorialDatas;
    /// <summary>
    /// 获取新手引导数据
    /// </summary>
    public static TutorialDatas GetTutorialDatas()
    {
        if (tutorialDatas == null)
        {
            tutorialDatas = (AssetManager.LoadData("TutorialDatas.unity3d", "TutorialDatas")) as TutorialDatas;
        }
        return tutorialDatas;
    }
    /// <summary>
    /// 根据ID获取新手引导数据
    /// </summary>
    public static TutorialData GetTutorialData(int id)
    {
        if (tutorialDatas == null)
        {
            GetTutorialDatas();
        }
        TutorialData tutorialData = null;
        tutorialDatas.dict.TryGetValue(id, out tutorialData);
        return tutorialData;
    }

    private static RechargeDatas rechargeDatas;
    /// <summary>
    /// 获取充值数据
    /// </summary>
    public static RechargeDatas GetRechargeDatas()
    {
        if (rechargeDatas == null)
        {
            rechargeDatas = (AssetManager.LoadData("RechargeDatas.unity3d", "RechargeDatas")) as RechargeDatas;
        }
        return rechargeDatas;
    }
    /// <summary>
    /// 根据id获取充值数据
    /// </summary>
    public static RechargeData GetRechargeData(int id)
    {
        if (rechargeDatas == null)
        {
            GetRechargeDatas();
        }
        RechargeData rechargeData = null;
        rechargeDatas.dict.TryGetValue(id, out rechargeData);
        return rechargeData;
    }

    /// <summary>
    /// Starts null and is filled only by RequestNewRechargeDatas, either from the server reply or
    /// from the local RechargeDatas fallback. GetNewRechargeData and GetNewRechargeDatas return
    /// null until that has happened.
    /// </summary>
    static NewRechargeDatas newRechargeDatas;
    /// <summary>
    /// Fetches the recharge table from the server and merges it into newRechargeDatas. The
    /// successCallback runs only once server data has been applied, either now from the cache or
    /// later from the network reply. The fallback path fills the table but never invokes the
    /// callback.
    /// </summary>
    public static void RequestNewRechargeDatas(System.Action successCallback = null)
    {
        // isDataUpdated is set only after a successful server fetch. Data that came from the
        // fallback path does not short-circuit here, so the next call asks the server again.
        if (newRechargeDatas != null && newRechargeDatas.isDataUpdated)
        {
            Debug.Log("充值表数据在此前已经成功拉取");
            if (successCallback != null)
            {
                successCallback();
            }

            return;
        }

        // The request is asynchronous. The method returns before the reply arrives, so callers
        // needing the data must wait for successCallback rather than read right after calling.
        NetworkManager.Instance.GetRechargeDatas((jsonData) =>
        {
            Debug.LogWarning("GetNewRechargeDatas -------- " + jsonData.ToString());

            // Parsed with Convert so a numeric code works whether the JSON layer gives it as a
            // long, an int or a string. Any value other than CODE_OK takes the local-table branch.
            int result = Convert.ToInt32(jsonData["code"]);
            if (result == NetworkManager.CODE_OK)
            {
                // The rows arrive as a JSON array under "RechargeData". Each element is read as a
                // JsonObject holding one recharge row.
                JsonArray JsonRewards = jsonData["RechargeData"] as JsonArray;   //充值表数据

                // An existing instance is kept rather than replaced, so rows from an earlier fetch
                // survive and are updated in place below.
                if (newRechargeDatas == null)
                    newRechargeDatas = new NewRechargeDatas();
                for (int i = 0; i < JsonRewards.Count; i++)
                {
                    NewRechargeData rechargeData = new NewRechargeData();
                    JsonObject rechargeDataObject = JsonRewards[i] as JsonObject;
                    // Every listed field is read by its exact JSON key. Numeric fields go through
                    // Convert.ToInt32, while Image, Name, Price and ProductId stay strings.
                    rechargeData.DailyGiftID = Convert.ToInt32(rechargeDataObject["DailyGiftID"]);
                    rechargeData.Gifts = Convert.ToInt32(rechargeDataObject["Gifts"]);
                    rechargeData.ID = Convert.ToInt32(rechargeDataObject["ID"]);
                    rechargeData.Image = Convert.ToString(rechargeDataObject["Image"]);
                    rechargeData.LimitTimeReward = Convert.ToInt32(rechargeDataObject["LimitTimeReward"]);
                    rechargeData.Name = Convert.ToString(rechargeDataObject["Name"]);
                    rechargeData.Number = Convert.ToInt32(rechargeDataObject["Number"]);
                    rechargeData.OverTimeReward = Convert.ToInt32(rechargeDataObject["OverTimeReward"]);
                    rechargeData.Price = Convert.ToString(rechargeDataObject["Price"]);
                    rechargeData.Rebate = Convert.ToInt32(rechargeDataObject["Rebate"]);
                    rechargeData.Reward = Convert.ToInt32(rechargeDataObject["Reward"]);
                    rechargeData.Rule = Convert.ToInt32(rechargeDataObject["Rule"]);
                    rechargeData.Type = Convert.ToInt32(rechargeDataObject["Type"]);
                    rechargeData.ProductId = Convert.ToString(rechargeDataObject["ProductId"]);
                    // PriceName is optional in the reply. When it is absent, the display name
                    // falls back to the Price string, so a row with Price "30" and no PriceName
                    // shows "30".
                    if (rechargeDataObject.ContainsKey("PriceName"))
                    {
                        rechargeData.PriceName = Convert.ToString(rechargeDataObject["PriceName"]);
                    }
                    else
                    {
                        rechargeData.PriceName = rechargeData.Price.ToString();
                    }
                    // A row whose ID is already known is updated through CopyData instead of being
                    // replaced. The same object stays in both list and dict, so references held
                    // elsewhere keep pointing at the live row.
                    if (newRechargeDatas.dict.ContainsKey(rechargeData.ID))
                    {
                        newRechargeDatas.dict[rechargeData.ID].CopyData(rechargeData);
                    }
                    else
                    {
                        // New rows go into both list and dict, keeping the two collections in
                        // step. A repeated ID later in the same reply is routed to CopyData by the
                        // check above.
                        newRechargeDatas.list.Add(rechargeData);
                        newRechargeDatas.dict.Add(rechargeData.ID, rechargeData);
                    }
                }

                // Set only on this success path. Together with the check at the top, this stops
                // further server requests for the session.
                newRechargeDatas.isDataUpdated = true;
                if (successCallback != null)
                {
                    successCallback();
                }

            }
            else
            {
                // The server did not return CODE_OK, so the table is rebuilt from the bundled
                // RechargeDatas. isDataUpdated stays false and successCallback is not called.
                Debug.LogWarning("新充值表未部署，将使用原有充值表数据");
                RechargeDatas datas = GetRechargeDatas();
                // The fallback only runs when the local table loaded and has at least one row.
                // Otherwise newRechargeDatas is left as it was.
                if (datas != null && datas.dict != null && datas.dict.Count > 0)
                {
                    // A fresh instance replaces any earlier one, so rows merged from a previous
                    // server fetch are discarded in favour of the local table.
                    newRechargeDatas = new NewRechargeDatas();
                    foreach (KeyValuePair<int, RechargeData> kv in datas.dict)
                    {
                        NewRechargeData rechargeData = new NewRechargeData();

                        rechargeData.DailyGiftID = kv.Value.DailyGiftID;
                        rechargeData.Gifts = kv.Value.Gifts;
                        rechargeData.ID = kv.Value.ID;
                        rechargeData.Image = kv.Value.Image;
                        rechargeData.LimitTimeReward = kv.Value.LimitTimeReward;
                        rechargeData.Name = kv.Value.Name;
                        rechargeData.Number = kv.Value.Number;
                        rechargeData.OverTimeReward = kv.Value.OverTimeReward;
                        rechargeData.Price = kv.Value.Price;
                        rechargeData.Rebate = kv.Value.Rebate;
                        rechargeData.Reward = kv.Value.Reward;
                        rechargeData.Rule = kv.Value.Rule;
                        rechargeData.Type = kv.Value.Type;
                        // The local table has no product id, so it is taken from
                        // IAPManager.Recharge2IAPMap, which is keyed by the recharge ID as a
                        // string. For ID 5 the key is "5".
                        if (IAPManager.Recharge2IAPMap.ContainsKey(rechargeData.ID.ToString()))
                        {
                            rechargeData.ProductId = IAPManager.Recharge2IAPMap[rechargeData.ID.ToString()];
                        }
                        else
                        {
                            // An ID missing from the map gets the four-character string "null",
                            // not a null reference. Code reading ProductId sees a non-empty value.
                            rechargeData.ProductId = "null";
                        }
                        // The local row has no PriceName, so the price text is used, matching the
                        // fallback used for server rows without that field.
                        rechargeData.PriceName = rechargeData.Price.ToString();
                        // Dictionary keys are unique, so this guard only keeps list and dict from
                        // diverging if an ID ever repeated.
                        if (!newRechargeDatas.dict.ContainsKey(rechargeData.ID))
                        {
                            newRechargeDatas.list.Add(rechargeData);
                            newRechargeDatas.dict.Add(rechargeData.ID, rechargeData);
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("读取原有数据表数据失败");
                }

            }
        });
    }

    public static NewRechargeData GetNewRechargeData(int id)
    {
        if (newRechargeDatas != null)
        {
            // Uses the indexer, so an ID missing from the table throws KeyNotFoundException. A
            // null result only means no recharge table has been built yet.
            return newRechargeDatas.dict[id];
        }
        return null;
    }

    /// <summary>
    /// Returns the shared instance, not a copy, so changes made by a caller are seen by every later
    /// lookup.
    /// </summary>
    public static NewRechargeDatas GetNewRechargeDatas()
    {
        if (newRechargeDatas != null)
        {
            return newRechargeDatas;
        }
        return null;
    }

    public static float GetDollarPrice(int price)
    {
        float redefinePrice = 0f;
        // Maps a fixed set of integer prices to decimal amounts. Several entries share a value: 1,
        // 3, 6 and 8 all map to 0.99, while 98 maps to 14.99 and 648 to 99.99.
        switch (price)
        {
            case 1:
                redefinePrice = 0.99f;
                break;
            case 3:
                redefinePrice = 0.99f;
                break;
            case 8:
                redefinePrice = 0.99f;
                break;
            case 25:
                redefinePrice = 3.99f;
                break;
            case 6:
                redefinePrice = 0.99f;
                break;
            case 30:
                redefinePrice = 4.99f;
                break;
            case 98:
                redefinePrice = 14.99f;
                break;
            case 198:
                redefinePrice = 29.99f;
                break;
            case 298:
                redefinePrice = 44.99f;
                break;
            case 648:
                redefinePrice = 99.99f;
                break;
            // Any price not listed, such as 2 or 100, keeps the initial 0f. Callers cannot tell an
            // unlisted price from a free one by the result alone.
            default:
                break;
        }

        return redefinePrice;
    }

    /// <summary>
    /// 礼包数据
    /// </summary>
    private static GiftDatas giftDatas;
    public static GiftDatas GetGiftDatas()
    {
        if (giftDatas == null)
        {
            giftDatas = (AssetManager.LoadData("GiftDatas.unity3d", "GiftDatas")) as GiftDatas;
        }
        return giftDatas;
    }

    public static GiftData GetGiftData(int id)
    {
        if (giftDatas == null)
        {
            GetGiftDatas();
        }
        GiftData giftData = null;
        // Keyed by gift id. An absent id returns null.
        giftDatas.dict.TryGetValue(id, out giftData);
        return giftData;
    }

    private static TaskDatas taskDatas;
    /// <summary>
    /// 获取任务数据
    /// </summary>
    public static TaskDatas GetTaskDatas()
    {
        if (taskDatas == null)
        {
            taskDatas = (AssetManager.LoadData("Task/TaskDatas.unity3d", "TaskDatas")) as TaskDatas;
        }
        return taskDatas;
    }
    /// <summary>
    /// 根据ID获取任务数据
    /// </summary>
    public static TaskData GetTaskData(int id)
    {
        if (taskDatas == null)
        {
            GetTaskDatas();
        }
        TaskData taskData = null;
        taskDatas.dict.TryGetValue(id, out taskData);
        return taskData;
    }

    private static EventTaskDatas eventTaskDatas;

    /// <summary>
    /// 获取事件任务
    /// </summary>
    public static EventTaskDatas GetEventTaskDatas()
    {
        if (eventTaskDatas == null)
        {
            eventTaskDatas = (AssetManager.LoadData("Task/EventTaskDatas.unity3d", "EventTaskDatas")) as EventTaskDatas;
        }
        return eventTaskDatas;
    }

    /// <summary>
    /// 根据id获取随机事件任务数据
    /// </summary>
    public static EventTaskData GetEventTaskData(int id)
    {
        if (eventTaskDatas == null)
        {
            GetEventTaskDatas();
        }
        EventTaskData eventTaskData = null;
        eventTaskDatas.dict.TryGetValue(id, out eventTaskData);
        return eventTaskData;
    }

    /// <summary>
    /// 获取NPC数据
    /// </summary>
    private static NPCDatas npcDatas;
    public static NPCDatas GetNPCDatas()
    {
        if (npcDatas == null)
        {
            // NPC data is bundled under the Task/ prefix alongside the task tables.
            npcDatas = (AssetManager.LoadData("Task/NPCDatas.unity3d", "NPCDatas")) as NPCDatas;
        }
        return npcDatas;
    }
    /// <summary>
    /// 根据ID获取NPC数据
    /// </summary>
    public static NPCData GetNPCData(int id)
    {
        if (npcDatas == null)
        {
            GetNPCDatas();
        }
        NPCData npcData = null;
        npcDatas.dict.TryGetValue(id, out npcData);
        return npcData;
    }

    private static VassalDatas vassalDatas;
    /// <summary>
    /// 获取平民数据
    /// </summary>
    public static VassalDatas GetVassalDatas()
    {
        if (vassalDatas == null)
        {
            vassalDatas = (AssetManager.LoadData("VassalDatas.unity3d", "VassalDatas")) as VassalDatas;
        }
        return vassalDatas;
    }
    /// <summary>
    /// 根据等级获取平民数据
    /// </summary>
    public static VassalData GetVassalData(int vassalLevel)
    {
        if (vassalDatas == null)
        {
            GetVassalDatas();
        }
        VassalData vassalData = null;
        // Keyed by vassal level rather than by id.
        vassalDatas.dict.TryGetValue(vassalLevel, out vassalData);
        return vassalData;
    }

   
    private static LoginRewardDatas loginRewardDatas;
    /// <summary>
    /// 获取登录奖励数据
    /// </summary>
    public static LoginRewardDatas GetLoginRewardDatas()
    {
        if (loginRewardDatas == null)
        {
            loginRewardDatas = (AssetManager.LoadData("Activity/LoginRewardDatas.unity3d", "LoginRewardDatas")) as LoginRewardDatas;
        }
        return loginRewardDatas;
    }
    /// <summary>
    /// 根据id获取登陆数据
    /// </summary>
    public static LoginRewardData GetLoginRewardData(int id)
    {
        if (loginRewardDatas == null)
        {
            GetLoginRewardDatas();
        }
        LoginRewardData loginRewardData = null;
        loginRewardDatas.dict.TryGetValue(id, out loginRewardData);
        return loginRewardData;
    }

    private static MonthCheckInDatas monthCheckInDatas;
    /// <summary>
    /// 获取月签到数据
    /// </summary>
    public static MonthCheckInDatas GetMonthCheckInDatas()
    {
        if (monthCheckInDatas == null)
        {
            monthCheckInDatas = (AssetManager.LoadData("Activity/MonthCheckInDatas.unity3d", "MonthCheckInDatas")) as MonthCheckInDatas;
        }
        return monthCheckInDatas;
    }
    /// <summary>
    /// 获取一个月的签到数据
    /// <param name="month">月ID 比如211801</param>
    /// </summary>
    public static Dictionary<int, MonthCheckInData> GetOneMonthCheckInDatas(int month)
    {
        if (monthCheckInDatas == null)
        {
            GetMonthCheckInDatas();
        }
        Dictionary<int, MonthCheckInData> monthCheckInData = null;
        // Each entry of this table is itself a dictionary of days for one month. An unknown month
        // returns null instead of an empty dictionary.
        monthCheckInDatas.dict.TryGetValue(month, out monthCheckInData);

        return monthCheckInData;
    }
    /// <summary>
    /// 获取每天的签到数据
    /// <param name="month">月ID 比如211801</param>
    /// <param name="day">日ID 比如1</param>
    /// </summary>
    public static MonthCheckInData GetMonthCheckInData(int month, int day)
    {
        if (monthCheckInDatas == null)
        {
            GetMonthCheckInDatas();
        }
        MonthCheckInData monthCheckInData = null;
        Dictionary<int, MonthCheckInData> onedata = null;
        // The lookup runs in two steps, month first and then day.
        monthCheckInDatas.dict.TryGetValue(month, out onedata);
        // The day lookup is skipped when the month is absent, so both a missing month and a
        // missing day inside a known month give null.
        if (onedata != null)
            onedata.TryGetValue(day, out monthCheckInData);
        return monthCheckInData;
    }

    private static CityLevelUpRewardDatas cityLevelUpRewardDatas;
    /// <summary>
    /// 获取城池升级奖励数据
    /// </summary>
    public static CityLevelUpRewardDatas GetCityLevelUpRewardDatas()
    {
        if (cityLevelUpRewardDatas == null)
        {
            cityLevelUpRewardDatas = (AssetManager.LoadData("Activity/CityLevelUpRewardDatas.unity3d", "CityLevelUpRewardDatas")) as CityLevelUpRewardDatas;
        }
        return cityLevelUpRewardDatas;
    }
    /// <summary>
    /// 根据等级获取城池升级奖励数据
    /// </summary>
    public static CityLevelUpRewardData GetCityLevelUpRewardData(int level)
    {
        if (cityLevelUpRewardDatas == null)
        {
            GetCityLevelUpRewardDatas();
        }
        CityLevelUpRewardData cityLevelUpRewardData = null;
        cityLevelUpRewardDatas.dict.TryGetValue(level, out cityLevelUpRewardData);
        return cityLevelUpRewardData;
    }

    private static HeroLevelRewardDatas heroLevelRewardDatas;
    /// <summary>
    /// 获取武将升级奖励数据
    /// </summary>
    public static HeroLevelRewardDatas GetHeroLevelRewardDatas()
    {
        if (heroLevelRewardDatas == null)
        {
            heroLevelRewardDatas = (AssetManager.LoadData("Activity/HeroLevelRewardDatas.unity3d", "HeroLevelRewardDatas")) as HeroLevelRewardDatas;
        }
        return heroLevelRewardDatas;
    }
    /// <summary>
    /// 根据等级获取武将升级奖励数据
    /// </summary>
    public static HeroLevelRewardData GetHeroLevelRewardData(int id)
    {
        if (heroLevelRewardDatas == null)
        {
            GetHeroLevelRewardDatas();
        }
        HeroLevelRewardData heroLevelRewardData = null;
        heroLevelRewardDatas.dict.TryGetValue(id, out heroLevelRewardData);
        return heroLevelRewardData;
    }

    private static YBRewardDatas ybRewardDatas;
    /// <summary>
    /// 获取疫病奖励数据
    /// </summary>
    public static YBRewardDatas GetYBRewardDatas()
    {
        if (ybRewardDatas == null)
        {
            ybRewardDatas = (AssetManager.LoadData("Activity/YBRewardDatas.unity3d", "YBRewardDatas")) as YBRewardDatas;
        }
        return ybRewardDatas;
    }
    /// <summary>
    /// 根据等级获取疫病奖励数据
    /// </summary>
    public static YBRewardData GetYBRewardData(int id)
    {
        if (ybRewardDatas == null)
        {
            GetYBRewardDatas();
        }
        YBRewardData ybRewardData = null;
        ybRewardDatas.dict.TryGetValue(id, out ybRewardData);
        return ybRewardData;
    }


    private static ActivityIndexDatas activityIndexDatas;
    /// <summary>
    /// 获取每日活动数据
    /// </summary>
    public static ActivityIndexDatas GetActivityIndexDatas()
    {
        if (activityIndexDatas == null)
        {
            activityIndexDatas = (AssetManager.LoadData("Activity/ActivityIndexDatas.unity3d", "ActivityIndexDatas")) as ActivityIndexDatas;
        }
        return activityIndexDatas;
    }
    /// <summary>
    /// 获取每日活动数据
    /// </summary>
    public static ActivityIndexData GetActivityIndexData(int id)
    {
        if (activityIndexDatas == null)
        {
            GetActivityIndexDatas();
        }
        ActivityIndexData activityIndexData = null;
        activityIndexDatas.dict.TryGetValue(id, out activityIndexData);
        return activityIndexData;
    }

    private static DailyJobDatas dailyJobDatas;
    /// <summary>
    /// 获取每日活动数据
    /// </summary>
    public static DailyJobDatas GetDailyJobDatas()
    {
        if (dailyJobDatas == null)
        {
            dailyJobDatas = (AssetManager.LoadData("Activity/DailyJobDatas.unity3d", "DailyJobDatas")) as DailyJobDatas;
        }
        return dailyJobDatas;
    }

    /// <summary>
    /// 获取月卡表数据
    /// </summary>
    private static MonthCardGroupPurchaseDatas monthCardGroupPurchaseDatas;
    /// <summary>
    /// Named for month cards, but the table type and bundle are MonthCardGroupPurchaseDatas. The
    /// lookup below reads the same cached field.
    /// </summary>
    public static MonthCardGroupPurchaseDatas GetMonthCardPurchaseDatas()
    {
        if (monthCardGroupPurchaseDatas == null)
        {
            monthCardGroupPurchaseDatas = (AssetManager.LoadData("Activity/MonthCardGroupPurchaseDatas.unity3d", "MonthCardGroupPurchaseDatas")) as MonthCardGroupPurchaseDatas;
        }
        return monthCardGroupPurchaseDatas;
    }
    /// <summary>
    /// 获取月卡表数据
    /// </summary>
    public static MonthCardGroupPurchaseData GetMonthCardPurchaseData(int id)
    {
        if (monthCardGroupPurchaseDatas == null)
        {
            GetMonthCardPurchaseDatas();
        }
        MonthCardGroupPurchaseData data = null;
        monthCardGroupPurchaseDatas.dict.TryGetValue(id, out data);
        return data;
    }

    /// <summary>
    /// 获取每日活动数据
    /// </summary>
    public static DailyJobData GetDailyJobData(int id)
    {
        // Loads the daily job table through its getter, which is declared above the month-card
        // methods. Both share the dailyJobDatas field.
        if (dailyJobDatas == null)
        {
            GetDailyJobDatas();
        }
        DailyJobData dailyJobData = null;
        dailyJobDatas.dict.TryGetValue(id, out dailyJobData);
        return dailyJobData;
    }

    private static FamilyLevelDatas familyLevelDatas;
    /// <summary>
    /// 获取家族数据
    /// </summary>
    public static FamilyLevelDatas GetFamilyLevelDatas()
    {
        if (familyLevelDatas == null)
        {
            familyLevelDatas = (AssetManager.LoadData("Family/FamilyLevelDatas.unity3d", "FamilyLevelDatas")) as FamilyLevelDatas;
        }
        return familyLevelDatas;
    }
    /// <summary>
    /// 根据等级获取家族数据
    /// </summary>
    public static FamilyLevelData GetFamilyLevelData(int level)
    {
        if (familyLevelDatas == null)
        {
            GetFamilyLevelDatas();
        }
        FamilyLevelData familyLevelData = null;
        familyLevelDatas.dict.TryGetValue(level, out familyLevelData);
        return familyLevelData;
    }

    /// <summary>
    /// 获取家族签到数据
    /// </summary>
    private static FamilySigningDatas familySigningDatas;
    public static FamilySigningDatas GetFamilySigningDatas()
    {
        if (familySigningDatas == null)
        {
            familySigningDatas = (AssetManager.LoadData("Family/FamilySigningDatas.unity3d", "FamilySigningDatas")) as FamilySigningDatas;
        }
        return familySigningDatas;
    }

    /// <summary>
    /// 获取家族签到数据
    /// </summary>
    public static List<FamilySigningData> GetFamilySigningData(int level)
    {
        if (familySigningDatas == null)
        {
            GetFamilySigningDatas();
        }
        List<FamilySigningData> familySigningData = null;

        // Each level maps to a list of sign-in rows. A level without rows returns null, not an
        // empty list.
        familySigningDatas.dict.TryGetValue(level, out familySigningData);
        return familySigningData;
    }


    private static VipDatas vipDatas;
    /// <summary>
    /// 获取玩家VIP数据
    /// </summary>
    public static VipDatas GetVipDatas()
    {
        if (vipDatas == null)
        {
            vipDatas = (AssetManager.LoadData("VipDatas.unity3d", "VipDatas")) as VipDatas;
        }
        return vipDatas;
    }
    /// <summary>
    /// 根据玩家VIP等级获取VIP数据
    /// </summary>
    public static VipData GetVipData(int vipLevel)
    {
        if (vipDatas == null)
        {
            GetVipDatas();
        }
        VipData vipData = null;
        vipDatas.dict.TryGetValue(vipLevel, out vipData);
        return vipData;
    }
  

    /// <summary>
    /// Loaded only through getTeamRewardDatas. There is no per-id lookup for this table, so callers
    /// read the returned object directly.
    /// </summary>
    private static TeamRewardDatas teamRewardDatas;

    /// <summary>
    /// 获取团队奖励数据
    /// </summary>
    public static TeamRewardDatas getTeamRewardDatas()
    {
        if (teamRewardDatas == null)
        {
            teamRewardDatas = (AssetManager.LoadData("Family/TeamRewardDatas.unity3d", "TeamRewardDatas")) as TeamRewardDatas;
        }
        return teamRewardDatas;
    }

    #region 官渡战的表
    private static FactionBattleDatas factionBattleDatas;
    /// <summary>
    /// 挺进备战的表
    /// </summary>
    public static FactionBattleDatas GetFactionBattleDatas()
    {
        if (factionBattleDatas == null)
        {
            factionBattleDatas = AssetManager.LoadData("Faction/FactionBattleDatas.unity3d", "FactionBattleDatas") as FactionBattleDatas;
        }
        return factionBattleDatas;
    }

    /// <summary>
    /// 更具ID获取挺进备战的数据
    /// </summary>
    /// <param name="ID">Id.</param>
    public static FactionBattleData GetFactionBattleData(int ID)
    {
        if (factionBattleDatas == null)
        {
            GetFactionBattleDatas();
        }
        FactionBattleData factionBattle = null;
        factionBattleDatas.dict.TryGetValue(ID, out factionBattle);
        return factionBattle;
    }

    private static FactionMapDatas factionMapDatas;
    /// <summary>
    /// 官渡战地图的数据
    /// </summary>
    public static FactionMapDatas GetFactionMapDatas(int factionBattleId)
    {
        // There is no cache check. Every call reloads the map for this battle id and overwrites
        // factionMapDatas, which the terrain lookups below read. For id 7 the bundle is
        // "Faction/FactionMapData_7.unity3d" and the asset "FactionMapData_7".
        factionMapDatas = AssetManager.LoadData("Faction/FactionMapData_" + factionBattleId + ".unity3d", "FactionMapData_" + factionBattleId) as FactionMapDatas;
        return factionMapDatas;
    }


    private static FactionMapCellDatas factionMapCellDatas;
    /// <summary>
    /// 官渡战地图的数据
    /// </summary>
    public static FactionMapCellDatas GetFactionMapCellDatas(int factionBattleId)
    {
        // Always reloads and overwrites the shared cell table, which GetFactionMapCellData reads
        // after calling this.
        factionMapCellDatas = AssetManager.LoadData("Faction/FactionMapCellData_" + factionBattleId + ".unity3d", "FactionMapCellData_" + factionBattleId) as FactionMapCellDatas;
        return factionMapCellDatas;
    }

    private static FactionTerrainDatas factionTerrainDatas;
    /// <summary>
    /// 官渡战中地图的地形的数据
    /// </summary>
    public static FactionTerrainDatas GetFactionTerrainDatas()
    {
        // Reads the terrain bundle again on every call. The field only holds the most recent
        // result.
        factionTerrainDatas = AssetManager.LoadData("Faction/FactionTerrainDatas.unity3d", "FactionTerrainDatas") as FactionTerrainDatas;

        return factionTerrainDatas;
    }

    /// <summary>
    /// 根据行列获取FactionMapCellData
    /// </summary>
    /// <returns>The faction map cell data.</returns>
    /// <param name="r">Row.</param>
    /// <param name="c">Column.</param>
    public static FactionMapCellData GetFactionMapCellData(int r, int c)
    {
        // The field is cleared first, so the check below is always true and every call reloads the
        // cell table for the current chapter.
        factionMapCellDatas = null;
        if (factionMapCellDatas == null)
        {
            // The battle id comes from FactionBattleUI.CurrentChapterID, so the answer follows
            // whatever chapter that reports at the time of the call.
            GetFactionMapCellDatas(FactionBattleUI.CurrentChapterID);
        }
        // Cells are stored by row, then by column. Both keys are checked so that a position
        // outside the stored grid returns null instead of throwing.
        if (factionMapCellDatas.cellData.ContainsKey(r) && factionMapCellDatas.cellData[r].ContainsKey(c))
        {
            return factionMapCellDatas.cellData[r][c];
        }
        return null;
    }


    /// <summary>
    /// 不再判断哪些是镇、城或关。这些数据无用。
    /// </summary>
    public static int GetFactionMapRealTerrainID(int factionBattleId, int r, int c)
    {
        // A map is loaded here only when none is cached. Once any map has been loaded, by this
        // method or by GetFactionMapDatas, that map answers every later call whatever
        // factionBattleId is passed.
        if (factionMapDatas == null)
        {
            GetFactionMapDatas(factionBattleId);
        }
        // Rows and columns are 1-based for callers and shifted to the 0-based array. Cell (1,1)
        // reads rowColumn[0,0], and r or c of 0 falls outside the array and throws.
        return factionMapDatas.rowColumn[r - 1, c - 1];
    }
    public static int GetFactionMapTerrainID(int factionBattleId, int r, int c)
    {
        if (factionMapDatas == null)
        {
            GetFactionMapDatas(factionBattleId);
        }
        // A stored 0 marks a cell without its own terrain. Such cells get the default id below,
        // while any non-zero value is returned as stored.
        if (factionMapDatas.rowColumn[r - 1, c - 1] != 0)
        {
            return factionMapDatas.rowColumn[r - 1, c - 1];
        }
        return 1002; // 默认地形
    }

    private static FactionBattleOfficeDatas factionBattleOfficeDatas;
    /// <summary>
    /// 官职的表
    /// </summary>
    public static FactionBattleOfficeDatas GetFactionBattleOfficeDatas()
    {
        if (factionBattleOfficeDatas == null)
        {
            factionBattleOfficeDatas = AssetManager.LoadData("Faction/OfficeDatas.unity3d", "OfficeDatas") as FactionBattleOfficeDatas;
        }
        return factionBattleOfficeDatas;
    }

    /// <summary>
    /// 更具官职ID的官职表
    /// </summary>
    /// <param name="ID">Id.</param>
    public static FactionBattleOfficeData GetFactionBattleOfficeData(int ID)
    {
        if (factionBattleOfficeDatas == null)
        {
            GetFactionBattleOfficeDatas();
        }
        FactionBattleOfficeData factionBattleOffice = null;
        factionBattleOfficeDatas.dict.TryGetValue(ID, out factionBattleOffice);
        return factionBattleOffice;
    }

    /// <summary>
    /// Holds a single troop-ship table for one battle at a time. factionTroopShipId records which
    /// battle it belongs to.
    /// </summary>
    private static TroopshipDatas factionTroopShipDatas;
    private static int factionTroopShipId;
    /// <summary>
    /// 黑山军军粮车运粮车刷血指定地点坐标的数据
    /// </summary>
    public static TroopshipDatas FactionBattleVictualerShipDatas(int id)
    {
        // Reloads when nothing is cached or when a different id is asked for. Alternating between
        // battles 1 and 2 loads the bundle on each switch and replaces the previous table.
        if (factionTroopShipDatas == null || factionTroopShipId != id)
        {
            factionTroopShipDatas = AssetManager.LoadData("Faction/TroopshipData_" + id + ".unity3d", "TroopshipData_" + id) as TroopshipDatas;
            // The id is recorded even if the load returned null. The null table then fails the
            // first check and is retried on the next call.
            factionTroopShipId = id;
        }
        return factionTroopShipDatas;
    }


    /// <summary>
    /// 获取驱散一个运粮车的数据
    /// </summary>
    public static TroopshipData FactionBattleVictualerShipData(int battleId, int ID)
    {
        // battleId picks the table and ID picks the row within it. A change of battle reloads
        // through the method above before the row lookup.
        if (factionTroopShipDatas == null || factionTroopShipId != battleId)
        {
            FactionBattleVictualerShipDatas(battleId);
        }
        TroopshipData troopShipData = null;
        // Absent row ids return null.
        factionTroopShipDatas.dict.TryGetValue(ID, out troopShipData);
        return troopShipData;
    }
    #endregion

    private static TargetDatas guideTargetDatas;
    /// <summary>
    /// 获取小猫目标数据
    /// </summary>
    public static TargetDatas GetGuideTargetDatas()
    {
        if (guideTargetDatas == null)
        {
            guideTargetDatas = (AssetManager.LoadData("TargetDatas.unity3d", "TargetDatas")) as TargetDatas;
        }
        return guideTargetDatas;
    }
    /// <summary>
    /// 根据ID获取小猫目标数据
    /// </summary>
    public static TargetData GetGuideTargetData(int id)
    {
        if (guideTargetDatas == null)
        {
            GetGuideTargetDatas();
        }
        TargetData targetData = null;
        guideTargetDatas.dict.TryGetValue(id, out targetData);
        return targetData;
    }
    /// <summary>
    /// 获取热更数据
    /// </summary>
    private static HotFixDatas hotFixDatas;
    public static HotFixDatas GetHotFixDatas()
    {
        if (hotFixDatas == null)
        {
            hotFixDatas = (AssetManager.LoadData("HotFixDatas.unity3d", "HotFixDatas")) as HotFixDatas;
        }
        return hotFixDatas;
    }


    /// <summary>
    ///  获取兽核数据
    /// </summary>
    private static FamilyPetDatas familyPetDatas;
    public static FamilyPetDatas GetFamilyPetDatas()
    {
        if (familyPetDatas == null)
        {
            familyPetDatas = (AssetManager.LoadData("Family/FamilyPetDatas.unity3d", "FamilyPetDatas")) as FamilyPetDatas;
        }
        return familyPetDatas;
    }

    /// <summary>
    /// Keyed by pet id. An absent id returns null.
    /// </summary>
    public static FamilyPetData GetFamilyPetData(int id)
    {
        if (familyPetDatas == null)
        {
            GetFamilyPetDatas();
        }
        FamilyPetData data = null;
        familyPetDatas.dict.TryGetValue(id, out data);
        return data;
    }

    /// <summary>
    /// Per-id cache of pet growth tables, one bundle per id, built the same way as the building
    /// level cache.
    /// </summary>
    private static Dictionary<int, FamilyPetGrowDatas> familyPetGrowDatas = new Dictionary<int, FamilyPetGrowDatas>();
    public static FamilyPetGrowDatas GetFamilyPetGrowDatas(int id)
    {
        if (!familyPetGrowDatas.ContainsKey(id))
        {
            // For id 4 this loads "Family/FamilyPetGrowDatas_4.unity3d" with asset
            // "FamilyPetGrowDatas_4". A failed cast stores null under 4, and that null is returned
            // from then on without retrying.
            familyPetGrowDatas.Add(id, AssetManager.LoadData(string.Format("Family/FamilyPetGrowDatas_{0}.unity3d", id), string.Format("FamilyPetGrowDatas_{0}", id)) as FamilyPetGrowDatas);
        }

        return familyPetGrowDatas[id];
    }

    /// <summary>
    /// 获取兽核技能数据
    /// </summary>
    private static FamilyPetSkillDatas familyPetSkillDatas;
    public static FamilyPetSkillDatas GetFamilyPetSkillDatas()
    {
        if (familyPetSkillDatas == null)
        {
            familyPetSkillDatas = (AssetManager.LoadData("Family/FamilyPetSkillDatas.unity3d", "FamilyPetSkillDatas")) as FamilyPetSkillDatas;
        }
        return familyPetSkillDatas;
    }

    public static FamilyPetSkillData GetFamilyPetSkillData(int id)
    {
        if (familyPetSkillDatas == null)
        {
            GetFamilyPetSkillDatas();
        }
        FamilyPetSkillData data = null;
        // Keyed by pet skill id. An absent id returns null.
        familyPetSkillDatas.dict.TryGetValue(id, out data);
        return data;
    }
    #endregion
}
