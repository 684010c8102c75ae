/*
 * Models one hero. It keeps level and star level in encoded form, loads the hero's config for its
 * id from DataManager, and derives names, skills, restrictions and combat stats from it. Upgrade,
 * evolve, train and sacrifice each check locally and then send a network request; their callbacks
 * write the server's values back through property setters, which raise the events that listeners
 * use. The static part holds the shared training-limit tables built by InitHeroTrainDatas and a
 * per-quality count of gained heroes. It also runs a timed check, driven by GameSystem's update
 * event, that reports expired sacrifice buffs.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;
using GOLib.Tool;
using SLGSanGuo.DataClass;

/// <summary>
/// 三国英雄
/// </summary>
public class Hero : Population
{
    /// <summary>
    /// Created on first access by UnknownHero and shared after that.
    /// </summary>
    private static Hero unknownHero;

    public static HeroTrainData currentHeroTrainData;
    public static Dictionary<int, HeroTrainData> levelToHeroTrainDataDict;
    /// <summary>
    /// Index is a training property value; the entry is the smallest configured limit at or above
    /// it. Built by InitHeroTrainDatas.
    /// </summary>
    public static List<int> additivePropertyToLimitList = new List<int>();
    /// <summary>
    /// Keyed by training limit; the value is the train data level that has that limit.
    /// </summary>
    public static Dictionary<int, int> maxPropertyToLevelDict = new Dictionary<int, int>();
    /// <summary>
    /// Number of gained heroes per quality, kept up to date by the Gained setter.
    /// </summary>
    public static Dictionary<int, int> qualityNumberDict = new Dictionary<int, int>();

    /// <summary>
    /// Starts with an empty handler so it can be invoked without a null check. The instance events
    /// initialized the same way below work alike; the others are null-checked before each call.
    /// </summary>
    public static Action Event_CurrentHeroTrainData_Changed = delegate{};
    /// <summary>
    /// Replaced by the length of additivePropertyToLimitList in InitHeroTrainDatas.
    /// </summary>
    public static int MaxTrainProperty = 120;

    public Action<Hero> Event_Gain;
    public Action<Hero> Event_Lose;
    public Action<Hero> Event_LevelChanged;
    public Action<Hero> Event_ELevelChanged;
    public Action<Hero> Event_StateChanged;
    public Action<Hero> Event_HasNotifyChanged;
    public Action<Hero> Event_FinalPropertyChanged = delegate{};
    public Action<bool> Event_FinalPropertyUpgraded = delegate{};
    public Action<bool> Event_Sacrifice = delegate{};
    public Action<Hero> Event_SacrificeBuffChanged;


    private HeroId id;
    /// <summary>
    /// level and eLevel hold SecurityTool-encoded values; read and write them only through Level
    /// and ELevel.
    /// </summary>
    private int level;
    private int eLevel;
    private HeroSoul heroSoul;
    private HeroData heroData;
    private HeroEvolutionData heroEvolutionData;
    private HeroState state;
    private bool gained;
    private bool hasNotifty;

    private ResourceId upgradeConsumeResourceId;
    private int upgradeConsumeResourceCount;

    private int hp;
    private int attack;
    private int defence;

    /// <summary>
    /// Heroes whose sacrifice buff was active when it was set. CheckSacrificeBuff nulls expired
    /// entries, and they are removed later in batches.
    /// </summary>
    private static List<Hero> heroWithSacrificeBuffList = new List<Hero>();
    private static float sacrificeBuffCheckTimer = 0;
    private static int sacrificeBuffCheckCount = 0;

    private string nameText;
    private string nameTextE0;
    private string nameTextE1;
    private string nameTextE2;
    private string spriteNameText;
    private string qualitySpriteNameText;
    private string storyText;
    private string stateText;

    private int mBaseForce;
    private int mBaseWisdom;
    private int mBaseLeadership;
    private int mTrainForce;
    private int mTrainWisdom;
    private int mTrainLeadership;
    /// <summary>
    /// Last buff state announced by CheckSacrificeBuffTime. HasSacrificeBuff, by contrast, compares
    /// the end time with server time on every read.
    /// </summary>
    private bool hasSacrificeBuff = false;
    private long sacrifyBuffEndTime;

    private string owner;

    public List<HeroSkill> heroSkillList = new List<HeroSkill>();

    public List<int> skillImpactedBuildingIdList = new List<int>();
    public List<int> skillImpactedSoldierIdList = new List<int>();

    public HeroChoosingIntermediate heroChoosingIntermediate;

    private IHeroStorage iHeroStorage;
    
    /// <summary>
    /// eLevel starts at -1, so the first UpdateNameText in Init takes the plain-name branch.
    /// </summary>
    public Hero(HeroId _id, int _level, bool isTemp = true)
    {
        level = SecurityTool.EncryptInt(0);
        eLevel = SecurityTool.EncryptInt(-1);
        state = HeroState.Free;
        Init(_id, _level, isTemp);
    }

    /// <summary>
    /// Created with id Unknow, level 1 and the temp flag, which gives star 0.
    /// </summary>
    public static Hero UnknownHero
    {
        get
        {
            if (unknownHero == null)
                unknownHero = new Hero(HeroId.Unknow, 1, true);
            return unknownHero;
        }
    }

    public bool Gained
    {
        get { return gained; }
        set
        {
            bool oldGained = gained;
            gained = value;
            // Every assignment, even of the same value, resets the state to Free.
            State = HeroState.Free;

            if (!Hero.qualityNumberDict.ContainsKey(heroData.Quality))
                Hero.qualityNumberDict.Add(heroData.Quality, 0);
            
            // Only a false-to-true change counts the hero and raises Event_Gain. A true-to-false
            // change lowers the count, never below zero, and raises Event_Lose.
            if (gained && !oldGained)
            {
                Hero.qualityNumberDict[heroData.Quality] ++;

                if (Event_Gain != null)
                    Event_Gain(this);
            }
            else if (!gained)
            {
                if (oldGained)
                {
                    if (Hero.qualityNumberDict[heroData.Quality] > 0)
                        Hero.qualityNumberDict[heroData.Quality] --;

                    if (Event_Lose != null)
                        Event_Lose(this);
                }
            }
        }
    }

    public HeroId Id
    {
        get { return id; }
        set { id = value; }
    }

    public int Level
    {
        get { return SecurityTool.DecryptInt(level); }
        set
        {
            level = SecurityTool.EncryptInt(value);

            // Reloads the hero data for the current id on every set. If there is no data for the
            // id, the cost, lock check and event are skipped and only a log line is written.
            heroData = DataManager.GetHeroData((int)Id);
            if (heroData != null)
            {
                if (Level > 0 && Level <= Constant.MAX_HERO_LEVEL)
                {
                    HeroUpgradeData data = DataManager.GetHeroUpgradeData(Level);
                    upgradeConsumeResourceId = (ResourceId)data.ConsumeResource;
                    // The cost scales with quality. For example, a per-level cost of 100 for a
                    // quality 3 hero gives 300.
                    upgradeConsumeResourceCount = (int)(data.ConsumeResourceCount * heroData.Quality);
                }

                CheckSkillLockState();

                if (Event_LevelChanged != null)
                    Event_LevelChanged(this);
            }
            else
            {
                Debug.Log("Invalide hero id:" + (int)Id);
            }
        }
    }

    public int ELevel
    {
        get { return SecurityTool.DecryptInt(eLevel); }
        set
        {
            eLevel = SecurityTool.EncryptInt(value);
            // Order matters here: the evolution data must be loaded before names and skills are
            // rebuilt, and the skills must exist before restrictions and locks are recomputed.
            heroEvolutionData = DataManager.GetHeroEvolutionData(this);

            UpdateNameText();
            InitHeroSkills();
            CheckSkillChanged();
            CheckSkillLockState();

            if (Event_ELevelChanged != null)
                Event_ELevelChanged(this);

            // Once Init has subscribed RenewHeroAttackAndDefenceAndHP, this also recomputes
            // attack, defence and HP.
            Event_FinalPropertyChanged(this);
        }
    }

    public HeroSoul HeroSoul
    {
        get { return heroSoul; }
        set { heroSoul = value; }
    }

    public HeroData HeroData { get { return heroData; } }

    public HeroEvolutionData HeroEvolutionData { get { return heroEvolutionData; } }

    public HeroState State
    {
        get { return state; }
        set
        {
            state = value;
            // The localized state text is refreshed on every set, so StateText always matches the
            // state.
            stateText = LocalizationTool.GetText(string.Format("hero_state_{0}", (int)state));
            if (Event_StateChanged != null)
                Event_StateChanged(this);
        }
    }

    public bool HasNofity
    {
        get { return hasNotifty; }
        set
        {
            hasNotifty = value;
            if (Event_HasNotifyChanged != null)
                Event_HasNotifyChanged(this);
        }
    }

    public ResourceId UpgradeConsumeResourceId
    {
        get { return upgradeConsumeResourceId; }
    }

    public int UpgradeConsumeResourceCount
    {
        get { return upgradeConsumeResourceCount; }
    }

    public int HP
    {
        get { return hp; }
        set
        {
            // Negative values are clamped to 0. RenewHeroAttackAndDefenceAndHP overwrites hp
            // whenever level or properties change.
            hp = value;
            if (hp < 0)
                hp = 0;
        }
    }

    public int Attack { get { return attack; } }

    public int Defence { get { return defence; } }

    public string NameText
    {
        get { return nameText; }
    }

    public string NameTextE0
    {
        get { return nameTextE0; }
    }

    public string NameTextE1
    {
        get { return nameTextE1; }
    }

    public string NameTextE2
    {
        get { return nameTextE2; }
    }

    public string SpriteNameText
    {
        get { return spriteNameText; }
    }

    public string QualitySpriteNameText
    {
        get { return qualitySpriteNameText;}
    }

    public string StoryText
    {
        get { return storyText;}
    }

    public string StateText
    {
        get {return stateText;}
    }

    /// <summary>
    /// Each final value adds training to the base, which may be scaled by star.
    /// </summary>
    public int FinalForce
    {
        get {return BaseForce + TrainForce;}
    }

    public int FinalWisdom
    {
        get { return BaseWisdom + TrainWisdom; }
    }

    public int FinalLeadership
    {
        get { return BaseLeadership + TrainLeadership; }
    }

    public int BaseForce
    {
        // From star 1 upward, the stored base is scaled by the evolution ratio and rounded up. For
        // example, ratio 1.2 on 83 gives 99.6, returned as 100. Stars 0 and -1 use the stored base
        // unchanged.
        get { return ELevel > 0 ? Mathf.CeilToInt(heroEvolutionData.Ratio * mBaseForce) : mBaseForce; }
    }

    public int BaseWisdom
    {
        get { return ELevel > 0 ? Mathf.CeilToInt(heroEvolutionData.Ratio * mBaseWisdom) : mBaseWisdom; }
    }

    public int BaseLeadership
    {
        get { return ELevel > 0 ? Mathf.CeilToInt(heroEvolutionData.Ratio * mBaseLeadership) : mBaseLeadership; }
    }

    /// <summary>
    /// Each of the three training setters raises Event_FinalPropertyChanged, which recalculates
    /// attack, defence and HP.
    /// </summary>
    public int TrainForce
    {
        get { return mTrainForce; }
        set
        {
            mTrainForce = value;
            
            Event_FinalPropertyChanged(this);
        }
    }

    public int TrainLeadership
    {
        get { return mTrainLeadership; }
        set
        {
            mTrainLeadership = value;
            
            Event_FinalPropertyChanged(this);
        }
    }

    public int TrainWisdom
    {
        get { return mTrainWisdom; }
        set
        {
            mTrainWisdom = value;
            
            Event_FinalPropertyChanged(this);
        }
    }

    public IHeroStorage IHeroStorage
    {
        get { return this.iHeroStorage; }
        set { this.iHeroStorage = value; }
    }

    public bool IsLevelMax
    {
        get { return Level >= DataManager.GetHeroMaxLevel(); }
    }

    public bool IsELevelMax
    {
        get { return ELevel >= Constant.MAX_EVOLVE_LEVEL; }
    }

    public string Owner
    {
        get { return owner; }
        set { owner = value; }
    }
    
    public bool HasSacrificeBuff
    {
        // Checked against server time on every read, so it turns false at expiry without any call.
        get { return sacrifyBuffEndTime > GameSystem.GetCurrentServerTimeLong(); }
    }
    
    public long SacrifyBuffEndTime
    {
        get { return sacrifyBuffEndTime; }
    }

    /// <summary>
    /// Order matters. Setting Level loads heroData, which the name, sprite, story, quality sprite
    /// and base stats all read. Setting ELevel then loads evolution data and builds the skills. The
    /// stat handlers are subscribed only at the end, so the recalculation is called directly once.
    /// </summary>
    public void Init(HeroId _id, int _level, bool isTemp)
    {

        Id = _id;
        Level = _level;

        UpdateNameText();

        // A hero data entry must exist for the id, because heroData is read here directly.
        spriteNameText = heroData.Image;

        storyText = LocalizationTool.GetText(string.Format("hero_story_{0}", (int)id));

        qualitySpriteNameText = string.Format("hero_quality_{0}", heroData.Quality);

        mBaseForce = HeroData.Force;
        mBaseWisdom = HeroData.Wisdom;
        mBaseLeadership = HeroData.Leadership;

        Level = _level;

        // A temp hero starts at star 0 and a non-temp one at -1; Gain raises -1 to 0.
        if (isTemp)
        {
            ELevel = 0;
        }
        else
        {
            ELevel = -1;
        }

        // The ELevel setter has already built the skills, so with an existing list this only
        // reapplies the skill ids.
        InitHeroSkills();

        heroSoul = new HeroSoul(this, 0);

        Event_FinalPropertyChanged += RenewHeroAttackAndDefenceAndHP;
        Event_LevelChanged += RenewHeroAttackAndDefenceAndHP;
    
        RenewHeroAttackAndDefenceAndHP();
    }

    private void InitHeroSkills()
    {
        // Star -1 uses the star 0 skill row. Skills are matched by index: new slots get a new
        // HeroSkill, existing ones get the new id, and entries beyond the row's length are left as
        // they are.
        int starLevel = (ELevel >= 0 ? ELevel : 0);
        List<int> skillIds = heroData.SkillList[starLevel];
        List<int> skillLocks = heroData.LogicSkillList[starLevel];
        for (int i = 0; i < skillIds.Count; i++)
        {
            if (i >= heroSkillList.Count)
            {
                HeroSkill _heroSkill = new HeroSkill(this, i, skillLocks[i], skillIds[i]);
                heroSkillList.Add(_heroSkill);
            }
            else
            {
                HeroSkill _heroSkill = heroSkillList[i];
                _heroSkill.ChangeSkillId(skillIds[i]);
            }
        }
    }

    /// <summary>
    /// Passed to each HeroSkill's lock check. Appends the unlocked skill's building and soldier
    /// restrictions to the impacted lists.
    /// </summary>
    private void OnSkillUnLocked(SkillData data)
    {
        if (data.BuildingRestrictionArray.Length > 0)
        {
            skillImpactedBuildingIdList.AddRange(data.BuildingRestrictionArray);
        }
        if (data.SoldierRestrictionArray.Length > 0)
        {
            skillImpactedSoldierIdList.AddRange(data.SoldierRestrictionArray);
        }
    }

    /// <summary>
    /// Rebuilds both impacted lists from scratch from the unlocked skills, replacing whatever
    /// OnSkillUnLocked had appended.
    /// </summary>
    private void CheckSkillChanged()
    {
        skillImpactedBuildingIdList.Clear();
        skillImpactedSoldierIdList.Clear();
        for (int i = 0; i < heroSkillList.Count; i++)
        {
            if (!heroSkillList[i].IsLocked)
            {
                if (heroSkillList[i].skillData.BuildingRestrictionArray.Length > 0)
                {
                    skillImpactedBuildingIdList.AddRange(heroSkillList[i].skillData.BuildingRestrictionArray);
                }
                if (heroSkillList[i].skillData.SoldierRestrictionArray.Length > 0)
                {
                    skillImpactedSoldierIdList.AddRange(heroSkillList[i].skillData.SoldierRestrictionArray);
                }
            }
        }
    }


    private void CheckSkillLockState()
    {
        for (int i = 0; i < heroSkillList.Count; i++)
        {
            // Each skill checks its lock against the current level and may call OnSkillUnLocked.
            heroSkillList[i].CheckLockingForLevel(Level, OnSkillUnLocked);
        }
    }


    /// <summary>
    /// Does nothing for a hero that is already gained. Gained is set last so Event_Gain listeners
    /// see the new level and star. Passing needNotify true leaves HasNofity false.
    /// </summary>
    public void Gain(int _level = 1, bool needNotify = false)
    {
        if (!Gained)
        {
            HasNofity = !needNotify;
            Level = _level;
            if (ELevel < 0)
            {
                ELevel = 0;
            }
            Gained = true;
        }
    }

    /// <summary>
    /// Returns whether the request was sent. Level changes only when HandleHeroUpgradeFinish
    /// receives a success code.
    /// </summary>
    public bool Upgrade()
    {
        bool result = CanUpgrade();
        if (result)
            NetworkManager.HeroUpgrade(Id, HandleHeroUpgradeFinish);
        return result;
    }

    /// <summary>
    /// Returns whether the request was sent. The star changes only in HandleHeroEvolveFinish.
    /// </summary>
    public bool Evolve()
    {
        bool result = CanEvolve();
        if (result)
            NetworkManager.HeroEvolve(id, HandleHeroEvolveFinish);
        return result;
    }

    public bool CanUpgrade()
    {
        // Compares the cached cost with the owned amount of the current level's consume resource.
        HeroUpgradeData data = DataManager.GetHeroUpgradeData(Level);
        return !IsLevelMax && !(upgradeConsumeResourceCount > GameSystem.Resources[(ResourceId)data.ConsumeResource].ResourceCount);
    }

    public bool CanEvolve()
    { 
        // Requires a star below the maximum, enough gold for the evolution's Money cost, and at
        // least ConsumeCount hero souls.
        return !IsELevelMax && heroEvolutionData.Money <= GameSystem.Resources[ResourceId.Gold].ResourceCount && !(heroSoul.Count < heroEvolutionData.ConsumeCount);
    }

    public bool CanGain()
    {
        // Uses the evolution data of the current star, so the soul cost is that star's
        // ConsumeCount.
        return !Gained && heroSoul != null && !(heroEvolutionData.ConsumeCount > heroSoul.Count);
    }

    public void Train(PropertyType whichProperty)
    {
        // Requests one point of training for the named property; the new value arrives in
        // HeroTrainCallback.
        NetworkManager.HeroTrain(Id, whichProperty.ToString(), 1, HeroTrainCallback);
    }

    public void HandleHeroUpgradeFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        
        Debug.Log(string.Format("HandleHeroUpgradeFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            object resObj = null;
            // The optional res array lists resources with their new totals, which are set directly
            // rather than subtracted locally.
            if (data.TryGetValue("res", out resObj))
            {
                JsonArray resArray = data["res"] as JsonArray;
                foreach (JsonObject json in resArray)
                {
                    ResourceId id = (ResourceId)Convert.ToInt32(json["rid"]);
                    GameSystem.SetResourceCount(id, Convert.ToInt32(json["num"]));
                }
            }

            Level = Convert.ToInt32(data["level"]);

            Activity.SetDataDirty(1007, true);

            // During the upgrade tutorial step, reaching level 10 or more advances the tutorial.
            if (TutorialManager.CurrentIndex == TutorialManager.Index_UpgradeHero)
            {
                if (Level >= 10)
                {
                    TutorialManager.NextStep();
                }
            }
        }
    }

    public void HandleHeroEvolveFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        
        Debug.Log(string.Format("HandleHeroEvolveFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            // Setting ELevel reloads evolution data, names and skills.
            ELevel = Convert.ToInt32(data["star"]);

            // A returned star of 0 is treated as gaining the hero. Gain marks it gained at level 1
            // with needNotify, and ELevel is then set to 0 again so the setter reruns.
            if (ELevel == 0)
            {
                Gain(1, true);
                ELevel = 0;
            }
            else
                InitHeroSkills();

            // Soul and gold counts are taken from the response as new totals.
            heroSoul.Count = Convert.ToInt32(data["spiritNum"]);
            int goldCount = Convert.ToInt32(data["goldNum"]);

            GameSystem.SetResourceCount(ResourceId.Gold, goldCount);
        }
    }

    public void HeroTrainCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        
        Debug.Log(string.Format("HeroTrainCallback --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            // newNums and rids are parallel arrays: resource rids[i] gets the total newNums[i].
            JsonArray ackArray = data["newNums"] as JsonArray;
            JsonArray rids = data["rids"] as JsonArray;
            for (int i = 0; i < rids.Count; i++)
            {
                GameSystem.SetResourceCount((ResourceId)Convert.ToInt32(rids[i]), Convert.ToInt32(ackArray[i]));
            }

            string studyParam = Convert.ToString(data["studyParam"]);

            int ack = Convert.ToInt32(data["studyval"]);

            // The server names the trained property in studyParam. The event reports whether the
            // value changed and fires before the setter, so listeners still read the old value.
            // Any other name changes nothing.
            switch (studyParam)
            {
                case "force":
                    Event_FinalPropertyUpgraded(TrainForce != ack);
                    TrainForce = ack;
                    break;
                case "leader":
                    Event_FinalPropertyUpgraded(TrainLeadership != ack);
                    TrainLeadership = ack;
                    break;
                case "wisdom":
                    Event_FinalPropertyUpgraded(TrainWisdom != ack);
                    TrainWisdom = ack;
                    break;
            }
        }
    }

    public static void UpdateHeroTrainData(Building targetBuilding)
    {
        // A null building keeps the current data and raises no event.
        if (targetBuilding != null)
        {
            currentHeroTrainData = DataManager.GetHeroTrainData(targetBuilding.Level);
            Event_CurrentHeroTrainData_Changed();
        }
    }

    private void RenewHeroAttackAndDefenceAndHP()
    {
        // p = (level+25)^2 x (force/125)^2 x 0.5. For example, level 1 and force 125 give 338, so
        // attack is 338, hp 845 and defence 135 (135.2 rounded). HP is reset to full on each
        // recalculation.
        float p_1000 = (this.Level + 25) * (this.Level + 25) * (this.FinalForce / 125f) * (this.FinalForce / 125f) * 0.5f;
        this.attack = Mathf.RoundToInt(p_1000);
        this.hp = Mathf.RoundToInt(p_1000 * 2.5f);
        this.defence = Mathf.RoundToInt(p_1000 * 0.4f);
    }

    /// <summary>
    /// Matches the Action&lt;Hero&gt; signature of Event_FinalPropertyChanged and
    /// Event_LevelChanged.
    /// </summary>
    private void RenewHeroAttackAndDefenceAndHP(Hero hero)
    {
        RenewHeroAttackAndDefenceAndHP();
    }

    public static void InitHeroTrainDatas()
    {
        Debug.Log("Init Hero Train Datas");
        levelToHeroTrainDataDict = DataManager.GetHeroTrainDatas().dict;

        List<int> tempLimitList = new List<int>();

        foreach (var pair in levelToHeroTrainDataDict)
        {
            // Dictionary.Add throws when two entries share a limit, so every limit must be
            // distinct.
            maxPropertyToLevelDict.Add(pair.Value.limit, pair.Value.Level);
            tempLimitList.Add(pair.Value.limit);
        }

        tempLimitList.Sort((int a, int b) => a - b);
        additivePropertyToLimitList.Clear();
        int index = 0;
        int property = 0;
        // For each property value from 0 upward, adds the smallest limit at or above it. With
        // limits 10 and 20, values 0 to 10 map to 10 and 11 to 20 map to 20, giving 21 entries.
        // The loop ends once the value passes the largest limit.
        while (index < tempLimitList.Count)
        {
            if (tempLimitList[index] < property)
            {
                index ++;
            }
            else
            {
                additivePropertyToLimitList.Add(tempLimitList[index]);
                property ++;
            }
        }

        // MaxTrainProperty therefore becomes the largest limit plus one: 21 in that example.
        MaxTrainProperty = additivePropertyToLimitList.Count;

        Debug.Log("Finish init hero train data.");
    }

    public static HeroTrainData GetHeroTrainDataForAdditiveProperty(int additivePropertyValue)
    {
        // For example, with limit 10 at level 1 and limit 20 at level 2, value 15 gives limit 20,
        // then level 2, then that level's data.
        return levelToHeroTrainDataDict[maxPropertyToLevelDict[TranslatePropertyToLimit(additivePropertyValue)]];
    }

    public static int TranslatePropertyToLimit(int value)
    {
        // Values past the end of the table use the largest limit; the table must not be empty.
        if (additivePropertyToLimitList.Count > value)
        {
            return additivePropertyToLimitList[value];
        }
        else
        {
            return additivePropertyToLimitList[additivePropertyToLimitList.Count - 1];
        }
    }

    private void UpdateNameText()
    {
        // Star 0 or below shows the plain localized name. Higher stars show the star prefix, a
        // middle dot and the name, both read through TextManager.
        if (ELevel <= 0)
            nameText = LocalizationTool.GetText(string.Format ("hero_name_{0}", (int)id));
        else
        {
            string heroText = TextManager.GetText(string.Format("hero_name_{0}", (int)id));
            string preText = TextManager.GetText(string.Format("name_prefix_evolve_{0}", ELevel));

            nameText = string.Format("{0}·{1}", preText, heroText);
        }

        SetNameTexts();
    }

    /// <summary>
    /// Prepares the names for stars 0, 1 and 2 regardless of the current star.
    /// </summary>
    private void SetNameTexts()
    {
        string heroText = TextManager.GetText(string.Format("hero_name_{0}", (int)id));
        string preText1 = TextManager.GetText(string.Format("name_prefix_evolve_{0}", 1));
        string preText2 = TextManager.GetText(string.Format("name_prefix_evolve_{0}", 2));

        nameTextE0 = heroText;
        nameTextE1 = string.Format("{0}·{1}", preText1, heroText);
        nameTextE2 = string.Format("{0}·{1}", preText2, heroText);
    }

    public bool CanSacrifice(out int errorCode)
    {
        // errorCode 0 allows the sacrifice. 1 means a buff is still active, which is checked
        // first; 2 means there are fewer souls than SACRIFICE_HERO_SOUL_COUNT.
        errorCode = 0;
        if (this.HasSacrificeBuff)
        {
            errorCode = 1;
            return false;
        }
        if (this.HeroSoul.Count < Constant.SACRIFICE_HERO_SOUL_COUNT)
        {
            errorCode = 2;
            return false;
        }
        return true;
    }

    public void Sacrifice()
    {
        // If the check fails, nothing is sent and nothing is reported; callers use CanSacrifice to
        // get the reason.
        int errorCode = 0;
        if (CanSacrifice(out errorCode))
        {
            NetworkManager.HeroSacrifice(this.Id, HeroSacrificeCallback);
        }
    }

    private void HeroSacrificeCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        
        Debug.Log(string.Format("HeroSacrificeCallback --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            bool isSuccess = Convert.ToInt32(data["isSuccess"]) == 1;
            // The hero is looked up in GameSystem by the response's hid rather than taken from
            // this instance.
            HeroId heroId = (HeroId)Convert.ToInt32(data["hid"]);
            //消耗英雄碎片
            GameSystem.HeroSouls[heroId].Count = Convert.ToInt32(data["spiritNum"]);
            if (Event_Sacrifice != null)
            {
                // Fires before the buff end time is stored.
                Event_Sacrifice(isSuccess);
            }
            if (isSuccess)
            {
                GameSystem.Heros[heroId].SetSacrificeBuffEndTime(Convert.ToInt64(data["tAltar"]));
            }
            if (data.ContainsKey("reward"))
            {
                ItemHelper.ReceiveItems(data["reward"] as JsonObject, true, false);
            }
        }
    }

    public void SetSacrificeBuffEndTime(long pTime)
    {
        // A time not later than server time is stored, but the hero is not added to the checked
        // list and no event is raised.
        this.sacrifyBuffEndTime = pTime;
        if (this.sacrifyBuffEndTime > GameSystem.GetCurrentServerTimeLong())
        {
            AddHeroToSacrificeBuffList(this);
            // The event fires before hasSacrificeBuff is set; listeners reading HasSacrificeBuff
            // get the time-based value.
            if (this.Event_SacrificeBuffChanged != null)
                this.Event_SacrificeBuffChanged(this);
            this.hasSacrificeBuff = true;
        }
    }

    public void CheckSacrificeBuffTime()
    {
        // Raises Event_SacrificeBuffChanged only when the buff state differs from the last one
        // recorded.
        if (this.sacrifyBuffEndTime > GameSystem.GetCurrentServerTimeLong())
        {
            if (!this.hasSacrificeBuff)
            {
                this.hasSacrificeBuff = true;
                if (this.Event_SacrificeBuffChanged != null)
                    this.Event_SacrificeBuffChanged(this);
            }
        }
        else    //no buff
        {
            if (this.hasSacrificeBuff)
            {
                this.hasSacrificeBuff = false;
                if (this.Event_SacrificeBuffChanged != null)
                    this.Event_SacrificeBuffChanged(this);
            }
        }
    }

    public static void InitSacrificeBuffChecking()
    {
        // Removing the handler first keeps repeated calls from subscribing it twice.
        GameSystem.Instance.Event_Update -= ExecuteSacrificeBuffCheck;
        GameSystem.Instance.Event_Update += ExecuteSacrificeBuffCheck;
    }

    public static void AddHeroToSacrificeBuffList(Hero pHero)
    {
        if (pHero.HasSacrificeBuff)
            heroWithSacrificeBuffList.Add(pHero);
    }

    private static void ExecuteSacrificeBuffCheck()
    {
        // Accumulates real frame time. Resetting to 0 drops any overshoot past the interval.
        sacrificeBuffCheckTimer += RealTime.deltaTime;
        if (sacrificeBuffCheckTimer >= Constant.SACRIFICE_CHECK_INTERVAL)
        {
            //执行逻辑
            sacrificeBuffCheckTimer = 0;
            CheckSacrificeBuff();
        }
    }

    private static void CheckSacrificeBuff()
    {
        Hero tempHero = null;
        // Expired heroes are set to null instead of removed, so the loop's indices stay valid.
        // Each gets one event, because a nulled slot is skipped on later passes.
        for (int i = 0; i < heroWithSacrificeBuffList.Count; i++)
        {
            if (heroWithSacrificeBuffList[i] != null && !heroWithSacrificeBuffList[i].HasSacrificeBuff)
            {
                tempHero = heroWithSacrificeBuffList[i];
                heroWithSacrificeBuffList[i] = null;
                if (tempHero.Event_SacrificeBuffChanged != null)
                    tempHero.Event_SacrificeBuffChanged(tempHero);
            }
        }

        // The counter reaches 101 on the 101st check, so every 101st check compacts the list.
        sacrificeBuffCheckCount ++;
        if (sacrificeBuffCheckCount > 100)
        {
            sacrificeBuffCheckCount = 0;
            CompressHeroWithSacrificeBuffList();
        }
    }

    private static void CompressHeroWithSacrificeBuffList()
    {
        // Walks backwards so RemoveAt does not shift entries that are still to be visited.
        for (int i = heroWithSacrificeBuffList.Count - 1; i >= 0; i --)
        {
            if (heroWithSacrificeBuffList[i] == null)
                heroWithSacrificeBuffList.RemoveAt(i);
        }
    }
}
