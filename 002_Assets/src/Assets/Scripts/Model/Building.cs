/*
 * Models one city building: its level and the level row that level selects, the construction
 * timer, local production, and the heroes stationed in it. Setting Level reloads the level row,
 * unlocks workers, refreshes hero-training data for the training house and raises events. An
 * upgrade goes BuildStart → server → HandleBuildingUpgradeFinish, which starts the timer through
 * ContinueTraining. Then Update, polled each frame, or UpgradeImmediately sends the finish
 * request, and HandleBuildFinishCDFinish either extends the timer or raises Level. As an
 * IHeroStorage it keeps its heroes sorted by id and moves each added hero out of its previous
 * storage.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using SLGSanGuo.DataClass;
using UnityEngine;

/// <summary>
/// 建筑: 等级, 建造/升级(计时, 加速), 工人上限, 生产与派驻武将.
/// BuildingLevelData取当前等级的行: 其中的消耗, NeedBuilding和CD是升到下一级的条件.
/// </summary>
public class Building : IHeroStorage
{
    public Action<Building> Event_LevelChanged;
    public Action<Building> Event_NewBuilt;
    public Action<Building> Event_BuildStart;
    public Action<Building> Event_BuildFinish;
    public Action<Building> Event_WorkerLimitChanged;
    public Action<Hero> Event_Heros_Changed;
    public Action Event_ProduceImpact_Changed;

    private BuildingId id;
    private BuildingData buildingData;
    private BuildingLevelDatas buildingLevelDatas;
    private BuildingLevelData buildingLevelData;
    private int level;
    private BuildState buildState = BuildState.None;
    private int heroImpact;
    private double buildEndTime;
    /// <summary>
    /// Set while a finish request is pending so Update does not send another; the reply handler
    /// clears it whatever the result.
    /// </summary>
    private bool isRequestingFinish;

    private List<Worker> workers = new List<Worker>();
    private List<Resource> resources = new List<Resource>();
    private List<Hero> heros = new List<Hero>();

    public Building(BuildingId whichId, int whichLevel)
    {
        id = whichId;
        buildingData = DataManager.GetBuildingData((int)whichId);
        buildingLevelDatas = DataManager.GetBuildingLevelDatas((int)whichId);
        // Level is set through the property so the level row and worker flags are initialised; no
        // event handlers can be attached yet at this point.
        Level = whichLevel;
    }

    #region Properties
    public BuildingId Id { get { return id; } }

    public BuildingData BuildingData { get { return buildingData; } }

    public BuildingLevelData BuildingLevelData { get { return buildingLevelData; } }

    public List<Worker> Workers { get { return workers; } }

    public List<Resource> Resources { get { return resources; } }

    public int Level
    {
        get { return level; }
        set
        {
            // WorkerLimit is read before and after the row changes, so Event_WorkerLimitChanged
            // only fires when the limit actually differs.
            int oldWorkerLimit = WorkerLimit;
            level = value;
            buildingLevelData = null;
            // A level missing from the table leaves buildingLevelData null. WorkerLimit is then 0,
            // CheckBuildRequire fails and Produce does nothing.
            if (buildingLevelDatas != null && buildingLevelDatas.dict != null)
            { buildingLevelDatas.dict.TryGetValue(level, out buildingLevelData); }

            // Workers are only ever unlocked here; a limit of 0 leaves their flags unchanged.
            if (WorkerLimit > 0)
            {
                foreach (Worker worker in workers)
                { worker.Unlocked = true; }
            }
            if (oldWorkerLimit != WorkerLimit && Event_WorkerLimitChanged != null)
            { Event_WorkerLimitChanged(this); }
            if (id == BuildingId.HeroTrainHouse)
            { Hero.UpdateHeroTrainData(this); }
            if (Event_LevelChanged != null)
            { Event_LevelChanged(this); }
        }
    }

    public BuildState BuildState
    {
        get { return buildState; }
        set { buildState = value; }
    }

    /// <summary>
    /// 城市等级达到解锁等级(CityLevelDatas.UnlockBuilding)后建筑可见.
    /// </summary>
    public bool Unlocked
    {
        get
        {
            // Built buildings, and buildings without an unlock entry, are always visible. For
            // example, with an unlock level of 5 the building appears once City.CityLevel reaches
            // 5.
            if (level > 0 || GameSystem.buildingUnlockTable == null || !GameSystem.buildingUnlockTable.ContainsKey(id))
            { return true; }
            return GameSystem.buildingUnlockTable[id] <= City.CityLevel;
        }
    }

    public int WorkerLimit
    { get { return buildingLevelData != null ? buildingLevelData.WorkerLimit : 0; } }

    /// <summary>
    /// 建筑产出的资源(房屋为平民).
    /// </summary>
    public ResourceId ResId
    {
        get
        {
            List<ResourceId> list;
            // Only the first mapped resource counts; with no mapping the result is (ResourceId)0,
            // which Produce treats as nothing to produce.
            if (GameSystem.buildingToResource != null && GameSystem.buildingToResource.TryGetValue(id, out list) && list.Count > 0)
            { return list[0]; }
            return (ResourceId)0;
        }
    }

    /// <summary>
    /// 在建筑里工作的工人种类.
    /// </summary>
    public WorkerId WorkerId
    {
        get
        {
            List<WorkerId> list;
            if (GameSystem.buildingToWorker != null && GameSystem.buildingToWorker.TryGetValue(id, out list) && list.Count > 0)
            { return list[0]; }
            return WorkerId.None;
        }
    }

    /// <summary>
    /// 派驻武将带来的加成(千分比), 来自服务器(exSpeed).
    /// </summary>
    public int HeroImpact
    {
        get { return heroImpact; }
        set
        {
            heroImpact = value;
            if (Event_ProduceImpact_Changed != null)
            { Event_ProduceImpact_Changed(); }
        }
    }

    public string NameText
    { get { return LocalizationTool.GetText(string.Format("building_name_{0}", (int)id)); } }

    public string DescriptionText
    { get { return LocalizationTool.GetText(string.Format("building_description_{0}", (int)id)); } }

    /// <summary>
    /// 升级剩余时间(秒).
    /// </summary>
    public float BuildingRemainingTime
    {
        get
        {
            if (buildState != BuildState.InConstruction)
            { return 0; }
            // Both times are in seconds; a negative remainder clamps to 0 while the finish reply
            // is awaited.
            float value = Convert.ToSingle(buildEndTime - GameSystem.GetCurrentServerTime());
            return value < 0 ? 0 : value;
        }
    }

    public float BuildingCompleteRate
    {
        get
        {
            if (buildState != BuildState.InConstruction || buildingLevelData == null || buildingLevelData.CD <= 0)
            { return 1f; }
            // CD is in minutes. CD 5 (300 s) with 60 s left gives 1 - 60/300 = 0.8.
            return Mathf.Clamp01(1f - BuildingRemainingTime / (buildingLevelData.CD * 60f));
        }
    }

    public int SpeedUpDiamondCost
    { get { return Constant.TimeToDiamondCost(BuildingRemainingTime); } }
    #endregion

    #region Build
    /// <summary>
    /// 升级条件: 未满级, 前置建筑等级足够, 资源足够.
    /// </summary>
    public bool CheckBuildRequire()
    {
        // The next level must be below MAX_BUILDING_LEVEL and must also exist in the level table.
        if (buildingLevelData == null || level >= Constant.MAX_BUILDING_LEVEL
            || buildingLevelDatas == null || !buildingLevelDatas.dict.ContainsKey(level + 1))
        { return false; }
        // NeedBuilding 0 means there is no prerequisite. Otherwise that building must exist and be
        // at least NeedBuildingLevel.
        if (buildingLevelData.NeedBuilding != 0)
        {
            Building needBuilding = GameSystem.GetBuilding((BuildingId)buildingLevelData.NeedBuilding);
            if (needBuilding == null || needBuilding.Level < buildingLevelData.NeedBuildingLevel)
            { return false; }
        }
        // Each cost pair is a resource id (d1) and an amount (d2); any single shortfall blocks the
        // upgrade.
        foreach (var cost in buildingLevelData.ConsumeResourceList)
        {
            if (GameSystem.GetResourceCount((ResourceId)cost.d1) < cost.d2)
            { return false; }
        }
        return true;
    }

    /// <summary>
    /// 现在是否可以开始建造/升级.
    /// </summary>
    public bool CheckCanBuild()
    {
        return Unlocked && buildState != BuildState.InConstruction && CheckBuildRequire();
    }

    /// <summary>
    /// 开始建造/升级, 向服务器发送请求.
    /// </summary>
    public bool BuildStart()
    {
        if (!CheckCanBuild())
        { return false; }
        // Returns true once the request is sent; the timer only starts in
        // HandleBuildingUpgradeFinish.
        NetworkManager.BuildingUpgrade(id, HandleBuildingUpgradeFinish);
        return true;
    }

    public void HandleBuildingUpgradeFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("HandleBuildingUpgradeFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            object resObj = null;
            if (data.TryGetValue("res", out resObj))
            {
                // Each res entry sets an absolute count for one resource id.
                foreach (JsonObject json in resObj as JsonArray)
                { GameSystem.SetResourceCount((ResourceId)Convert.ToInt32(json["rid"]), Convert.ToInt32(json["num"])); }
            }
            double beginTime = GameSystem.GetCurrentServerTime();
            object beginObj = null;
            // tBegin is in milliseconds; without it, the current server-time estimate is used.
            if (data.TryGetValue("tBegin", out beginObj))
            { beginTime = Convert.ToInt64(beginObj) / 1000d; }
            // The end is the begin time plus the current row's CD in minutes; for example, a begin
            // of 1000 s with CD 2 ends at 1120 s.
            ContinueTraining(beginTime + buildingLevelData.CD * 60);
            if (Event_BuildStart != null)
            { Event_BuildStart(this); }
            int step = TutorialManager.CurrentIndex;
            // Any of the four start-building tutorial steps advances once the server confirms the
            // build.
            if (step == TutorialManager.Index_StartBuildFarm || step == TutorialManager.Index_StartBuildMill
                || step == TutorialManager.Index_StartBuildWoodField || step == TutorialManager.Index_StartBuildRockField)
            { TutorialManager.NextStep(); }
        }
    }

    /// <summary>
    /// 继续建造, 直到服务器时间pEndTime(秒).
    /// </summary>
    public void ContinueTraining(double pEndTime)
    {
        buildEndTime = pEndTime;
        isRequestingFinish = false;
        BuildState = BuildState.InConstruction;
    }

    /// <summary>
    /// 花费钻石立即完成.
    /// </summary>
    public void UpgradeImmediately()
    {
        if (buildState != BuildState.InConstruction)
        { return; }
        // The flag is set before sending so Update does not send a second, non-instant finish
        // request.
        isRequestingFinish = true;
        NetworkManager.BuildingFinishCD(id, true, HandleBuildFinishCDFinish);
    }

    /// <summary>
    /// 每帧由GameSystem调用: 计时结束时通知服务器完成.
    /// </summary>
    public void Update()
    {
        if (buildState == BuildState.InConstruction && !isRequestingFinish
            && buildEndTime - GameSystem.GetCurrentServerTime() <= 0)
        {
            isRequestingFinish = true;
            NetworkManager.BuildingFinishCD(id, false, HandleBuildFinishCDFinish);
        }
    }

    public void HandleBuildFinishCDFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("HandleBuildFinishCDFinish --------------- with code:{0} data:{1}", code, data));
        isRequestingFinish = false;
        if (NetworkManager.CODE_OK != code)
        { return; }

        object value = null;
        // The server still has time left, so the timer restarts from now plus leftTime seconds and
        // the level stays unchanged.
        if (data.TryGetValue("leftTime", out value) && Convert.ToInt32(value) > 0)
        {
            // 服务器时间未到, 继续计时
            ContinueTraining(GameSystem.GetCurrentServerTime() + Convert.ToInt32(value));
            return;
        }
        if (data.TryGetValue("diamond", out value))
        { Player.YuanBao = Convert.ToInt32(value); }

        // This is captured before Level changes: a building raised from level 0 counts as new, so
        // Event_NewBuilt fires after Event_BuildFinish.
        bool newBuilt = level == 0;
        buildEndTime = 0;
        // BuildState is set before Level, so level-change handlers already see the building as
        // built.
        BuildState = BuildState.Built;
        // The server's Level value is used when present; otherwise the level is increased by one.
        Level = data.TryGetValue("Level", out value) ? Convert.ToInt32(value) : level + 1;
        if (data.TryGetValue("exSpeed", out value))
        { HeroImpact = Convert.ToInt32(value); }
        // 新等级的产量(人口页的每分钟产出)
        GameSystem.Instance.ComputeRealProduceRate();

        TutorialSpeedUpDone();
        if (Event_BuildFinish != null)
        { Event_BuildFinish(this); }
        if (newBuilt && Event_NewBuilt != null)
        { Event_NewBuilt(this); }
    }

    /// <summary>
    /// 新手引导的加速步骤完成: 进入下一步; 农田建好后回到城市, 引导再指向建筑按钮 (Index_GotoBuildingAgain).
    /// </summary>
    private static void TutorialSpeedUpDone()
    {
        int step = TutorialManager.CurrentIndex;
        // The farm speed-up step first returns to the city view, then advances like the other
        // three speed-up steps.
        if (step == TutorialManager.Index_SpeedUpBuildFarm)
        { UISystem.Instance.mainUI.ButtonCityOnClick(); }
        if (step == TutorialManager.Index_SpeedUpBuildFarm || step == TutorialManager.Index_SpeedUpBuildMill
            || step == TutorialManager.Index_SpeedUpBuildWoodField || step == TutorialManager.Index_SpeedUpBuildRockField)
        { TutorialManager.NextStep(); }
    }
    #endregion

    #region Produce
    /// <summary>
    /// 本地按每分钟产量生产一次: count个工人, 消耗原料, 不超过仓库上限.
    /// </summary>
    public void Produce(int count)
    {
        ResourceId resId = ResId;
        Resource resource;
        // Production needs a level row, a produced resource, at least one worker and a matching
        // entry in GameSystem.Resources; otherwise nothing changes.
        if (buildingLevelData == null || resId == 0 || count <= 0 || !GameSystem.Resources.TryGetValue(resId, out resource))
        { return; }

        float rate = buildingLevelData.ProduceSpeed;
        // Only Type 1 buildings add the hero bonus. heroImpact is per mille, so a value of 200
        // adds 0.2 to the rate.
        if (buildingData.Type == 1)
        { rate += heroImpact * 0.001f; }
        // For example, ProduceSpeed 1.5, heroImpact 200 and 4 workers give (1.5 + 0.2) * 4 = 6.8,
        // which truncates to 6.
        int amount = (int)(rate * count);
        // Output is capped by free storage; a resource already at or over its limit gives 0 or
        // less, and production stops below.
        amount = Math.Min(amount, GameSystem.GetResourceLimit(resId) - GameSystem.GetResourceCount(resId));
        if (resource.ResourceData != null)
        {
            foreach (var consume in resource.ResourceData.ConsumeResourceList)
            {
                // Each input caps output at what its stock can pay for: a stock of 10 at 3 per
                // unit allows 3 units (integer division).
                if (consume.d2 > 0)
                { amount = Math.Min(amount, GameSystem.GetResourceCount((ResourceId)consume.d1) / consume.d2); }
            }
        }
        if (amount <= 0)
        { return; }

        if (resource.ResourceData != null)
        {
            foreach (var consume in resource.ResourceData.ConsumeResourceList)
            { GameSystem.ChangeResourceCount((ResourceId)consume.d1, -amount * consume.d2); }
        }
        GameSystem.ChangeResourceCount(resId, amount);
    }
    #endregion

    #region IHeroStorage
    /// <summary>
    /// 可派驻武将数(BuildingData.CanDispatchHero), 建成后才有.
    /// </summary>
    public int HeroMaxCount
    { get { return (level > 0 && buildingData != null) ? buildingData.CanDispatchHero : 0; } }

    public int MaxHeroCount { get { return HeroMaxCount; } }

    public IList<Hero> Heros { get { return heros; } }

    public HeroStorageType HeroStorageType { get { return HeroStorageType.building; } }

    int IHeroStorage.Id { get { return (int)id; } }

    public void AddHero(Hero whichHero)
    {
        // A full building ignores extra heroes without a warning; MaxHeroCount is 0 until the
        // building is built.
        if (whichHero == null || heros.Contains(whichHero) || heros.Count >= MaxHeroCount)
        { return; }
        if (whichHero.IHeroStorage != null)
        { whichHero.IHeroStorage.RemoveHero(whichHero); }
        heros.Add(whichHero);
        // The list is re-sorted by id after every add, so Heros stays in ascending id order.
        heros.Sort(Sort);
        whichHero.IHeroStorage = this;
        whichHero.State = HeroState.InBuilding;
        if (Event_Heros_Changed != null)
        { Event_Heros_Changed(whichHero); }
    }

    public void RemoveHero(Hero whichHero)
    {
        if (heros.Remove(whichHero))
        {
            whichHero.IHeroStorage = null;
            whichHero.State = HeroState.Free;
            if (Event_Heros_Changed != null)
            { Event_Heros_Changed(whichHero); }
        }
    }

    public void SetHerosToList(List<Hero> whichList)
    {
        // A copy is iterated because RemoveHero changes heros.
        foreach (Hero hero in heros.ToArray())
        { RemoveHero(hero); }
        if (whichList == null)
        { return; }
        // Heroes beyond MaxHeroCount are dropped by AddHero's capacity check.
        foreach (Hero hero in whichList)
        { AddHero(hero); }
    }

    public int Sort(Hero a, Hero b)
    {
        // Sorts by ascending id; for example, ids 12 and 7 give 5, which places 7 first.
        return Convert.ToInt32(a.Id) - Convert.ToInt32(b.Id);
    }
    #endregion
}
