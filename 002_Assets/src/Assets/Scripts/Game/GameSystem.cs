/*
 * Holds the game model as a single scene object. It builds the building, worker, resource,
 * soldier, hero and prop objects from data tables, links them through id lookup maps, and fills
 * them from server JSON when the player enters or re-enters the game. Other code reaches this
 * state through static properties that forward to the instance stored in Awake, so Awake and then
 * Init must run before those properties are used. Each frame, Update advances the buildings and a
 * 60-second cycle that requests a resource sync, and HandleResourceSyncFinish applies the reply.
 * Totals are recomputed from population-change callbacks and raise change events. Pause and resume
 * handling manages notifications, frame rate and a forced exit at a 05:00 day boundary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GOLib.Tool;
using GOLib.ExtendType;
using GOLib.Script;
using SimpleJson;

using SLGSanGuo.DataClass;

public class GameSystem : MonoBehaviour {

    /// <summary>
    /// Singleton reference set in Awake. Every static accessor below dereferences it, so calling
    /// one before Awake has run throws a NullReferenceException.
    /// </summary>
    private static GameSystem instance;
    public static GameSystem Instance {
        get { return instance; }
    }

	/// <summary>
	/// Seconds counted since the current sync cycle began. UpdateBuilding adds real frame time to
	/// it and starts a resource sync once it passes 60. The LastResourceSyncTime setter realigns it
	/// to the server's minute.
	/// </summary>
	private float gameCircleTimer = 0;

	public static float GameCircleTimer {
		get { return Instance.gameCircleTimer; }
	}
	
	public static bool ENTER_FROM_LOAD = false;
    public static bool loginStart = false;

	public System.Action Event_ResourceOutputChanged;

    public System.Action Event_TotalBuildingChanged;
    public System.Action Event_TotalPopulationChanged;

    public System.Action Event_TotalWorkerChanged;
    public System.Action Event_TotalSoldierChanged;

    public System.Action Event_OwnedHeroCountChanged;
    public System.Action Event_TotalOwnedBuildingLevelChanged;

    public System.Action<bool> Event_TroopModeChanged;

	private long lastResourceSyncTime;
	public static long LastResourceSyncTime {
		get { return Instance.lastResourceSyncTime; }
		set { 
			Instance.lastResourceSyncTime = value;
			// Phase of the server minute: current server seconds minus last sync seconds
			// (milliseconds integer-divided by 1000), modulo 60. Example: server time 1000.5 s and
			// lastSync 940200 ms give 1000.5 - 940 = 60.5, which becomes 0.5, so the next sync
			// fires after about 59.5 more seconds.
			Instance.gameCircleTimer = 
				((float)(GetCurrentServerTime() - Instance.lastResourceSyncTime / 1000L)) % 60f;
		}
	}

    private double lastTaxesTime = 0;
    public static double LastTaxesTime
    {
        get { return Instance.lastTaxesTime; }
        set { Instance.lastTaxesTime = value; }
    }

	public System.Action<string, string, LogType> unityLogAction;
	
	public static System.Action Event_UIInitialization_Start;
	public static System.Action Event_UIInitialization_Finish;
    public static System.Action Event_Login_Start;
	public System.Action Event_ReenterGame_Finished;

	/// <summary>
	/// Starts as an empty delegate, so HandleResourceSyncFinish can invoke it without a null check;
	/// subscribers add to it with +=.
	/// </summary>
	public System.Action<List<ResourceId>> Event_ResourceSyncFinished = (List<ResourceId> syncedResourceIdList) => {};
	
	/// <summary>
	/// Server clock in milliseconds at the moment of entry. It pairs with gameStartLocalTime to
	/// estimate the current server time from local elapsed time.
	/// </summary>
	private long gameStartServerTime;

	private System.DateTime gameStartLocalTime;

	/// <summary>
	/// Only stored and read back through RealTimeWhenGetServerTime; nothing shown here uses it in a
	/// calculation.
	/// </summary>
	private float realTimeWhenGetServerTime;

    /// <summary>
    /// Master registries, one object per data-table row, created in
    /// CreateBuildingWorkerResourceHeroSoldierProp. Server sync only updates these objects and
    /// never replaces them, so references held elsewhere stay valid.
    /// </summary>
    private Dictionary<BuildingId, Building> buildings;
    private Dictionary<WorkerId, Worker> workers;
    private Dictionary<ResourceId, Resource> resources;

    private Dictionary<HeroId, Hero> heros;
    private Dictionary<HeroId, HeroSoul> heroSouls;
    private Dictionary<SoldierId, Soldier> soldiers;
	
	private FamilyTeamStorage myFamilyTeamStorage = new FamilyTeamStorage();
	private AttackCityStorage myAttackCityStorage = new AttackCityStorage();

    private Dictionary<PropId, Prop> props;
	
    // Number Calculation

    private int totalBuildingCount;

    private int totalPopulation;
    private int totalWorkerCount;
    private int totalSoldierCount;

    private int totalHeroCount;
    /// <summary>
    /// Used as a set of owned hero ids; the bool value is always true. CurrentOwnedHeroCount is its
    /// Count.
    /// </summary>
    private Dictionary<HeroId, bool> ownedHeroDict = new Dictionary<HeroId, bool>();
    private int totalAvailableHeroCount;

    private int totalOwnedBuildingLevel;
 
    /// <summary>
    /// Bidirectional id maps between buildings, workers and resources, built by MatchIds from the
    /// data tables. A building can map to several workers and resources, but each worker and
    /// resource maps to one building.
    /// </summary>
    public static Dictionary<BuildingId, List<WorkerId>> buildingToWorker = null;
    public static Dictionary<BuildingId, List<ResourceId>> buildingToResource = null;

    public static Dictionary<WorkerId, BuildingId> workerToBuilding = null;
    public static Dictionary<WorkerId, ResourceId> workerToResource = null;

    public static Dictionary<ResourceId, BuildingId> resourceToBuilding = null;
    public static Dictionary<ResourceId, WorkerId> resourceToWorker = null;

    /// <summary>
    /// City level at which each equipment resource, soldier or building unlocks. Zero ids are
    /// skipped when the tables are filled.
    /// </summary>
    public static Dictionary<ResourceId, int> equipUnlockTable = null;
    public static Dictionary<SoldierId, int> soldierUnlockTable = null;
    public static Dictionary<BuildingId, int> buildingUnlockTable = null;

    public static SLGSanGuo.DataClass.BuildingDatas buildingDatas;
    public static SLGSanGuo.DataClass.WorkerDatas workerDatas;
    public static SLGSanGuo.DataClass.ResourceDatas resourceDatas;
    public static SLGSanGuo.DataClass.PropDatas propDatas;

    // for ManualCollect Resource 
    private static Dictionary<Resource, int> lastResourceCountBeforeSync;
    /// <summary>
    /// Soldier id mapped to its battle position for the normal troop mode. InitSyncArmyData refills
    /// it with at most Constant.PK_ARMY_MAX_COUNT entries.
    /// </summary>
    public static Dictionary<SoldierId, int> normalPkSoldiers = new Dictionary<SoldierId, int>(Constant.PK_ARMY_MAX_COUNT);
    public static Dictionary<SoldierId, int> attackCityPkSoldiers = new Dictionary<SoldierId, int>(Constant.PK_ARMY_MAX_COUNT);
    // for new pk 
    public static Dictionary<SoldierId, int> newNormalPkSoldiers = new Dictionary<SoldierId, int>(Constant.PK_ARMY_MAX_COUNT);
    public static Dictionary<SoldierId, int> newAttackCityPkSoldiers = new Dictionary<SoldierId, int>(Constant.PK_ARMY_MAX_COUNT);

    /// <summary>
    /// Current battle position for each troop mode; ArmyBattlePos reads and writes the one matching
    /// AttackCityMode.
    /// </summary>
    public static int normalArmyBattlePos = 0;
    public static int attackCityArmyBattlePos = 0;

    public static List<Robber> robberDataList = new List<Robber>(6);

    private static bool attackCityMode = false;
    public static bool AttackCityMode {
        get { return attackCityMode; }
        // Every assignment raises Event_TroopModeChanged with the new value, even when the mode
        // does not change.
        set {
            attackCityMode = value;
            if (Instance.Event_TroopModeChanged != null)
                Instance.Event_TroopModeChanged(attackCityMode);
        }
    }

    /// <summary>
    /// Static, so it keeps its value across Init calls. The level-changed handlers are therefore
    /// attached to buildings only on the first building sync.
    /// </summary>
    private static bool isFirstSyncBuildingData = true;
    /// <summary>
    /// Holds at most one building whose synced CD was still positive. A later such building in the
    /// same sync replaces an earlier one, and FinishExceptionCDBuilding consumes it and clears it.
    /// </summary>
    private static Building needFinishCDBuilding;

    private GameState gameState;
	/// <summary>
	/// Empty delegate by default, so Update can call it without a null check. Init replaces it with
	/// a new empty delegate, which drops any earlier subscribers.
	/// </summary>
	public System.Action Event_Update = () => {};

    private bool hasRobber = false;

    private bool isFistTimeEnterGame = true;

	/// <summary>
	/// Stores the singleton and records the entry date. OnApplicationPause compares against that
	/// date on resume to decide whether to force a quit.
	/// </summary>
	void Awake()
	{
		instance = this;
		PlayerProfile.SaveEnterGameDate(DateTime.Now);
	}
	
    void Start()
    {
    }

    /// <summary>
    /// The order is required. The dictionaries must exist before MatchIds fills the maps. MatchIds
    /// also loads workerDatas and buildingDatas, which CreateBuildingWorkerResourceHeroSoldierProp
    /// then iterates. The total counters are zeroed before objects are created and hooked to them,
    /// and each reset raises its change event.
    /// </summary>
    public void Init()
    {
        Debug.Log("开始初始化GameSystem");
        NotificationManager.CleanNotification(true);
		Constant.Initialize();
        buildings = new Dictionary<BuildingId, Building>();
        workers = new Dictionary<WorkerId, Worker>();
        resources = new Dictionary<ResourceId, Resource>();
        soldiers = new Dictionary<SoldierId, Soldier>();
        heros = new Dictionary<HeroId, Hero>();
        heroSouls = new Dictionary<HeroId, HeroSoul>();
        props = new Dictionary<PropId, Prop>();

        equipUnlockTable = new Dictionary<ResourceId, int>();
        soldierUnlockTable = new Dictionary<SoldierId, int>();
        buildingUnlockTable = new Dictionary<BuildingId, int>();

        buildingToWorker = new Dictionary<BuildingId, List<WorkerId>>();
        buildingToResource = new Dictionary<BuildingId, List<ResourceId>>();

        workerToBuilding = new Dictionary<WorkerId, BuildingId>();
        workerToResource = new Dictionary<WorkerId, ResourceId>();

        resourceToBuilding = new Dictionary<ResourceId, BuildingId>();
        resourceToWorker = new Dictionary<ResourceId, WorkerId>();

        MatchIds();

        TotalPopulation = 0;
        TotalWorkerCount = 0;
        TotalSoldierCount = 0;

        TotalBuildingCount = 0;

        CreateBuildingWorkerResourceHeroSoldierProp();

        Event_Update = () => { };

        // Forwards every Unity log message to unityLogAction through HandleUnityLog.
        Application.RegisterLogCallback(HandleUnityLog);
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key. Two workers producing the same resource, or an id
    /// listed twice in the city unlock arrays, would therefore stop initialization.
    /// </summary>
    public void MatchIds()
    {
        workerDatas = DataManager.GetWorkerDatas();
        foreach (WorkerData data in workerDatas.list)
        {            
            resourceToWorker.Add((ResourceId)data.ProduceResource, (WorkerId)data.ID);
            workerToResource.Add((WorkerId)data.ID, (ResourceId)data.ProduceResource);
        }

        buildingDatas = DataManager.GetBuildingDatas();
        foreach (BuildingData data in buildingDatas.list)
        {
            BuildingLevelDatas levelDatas = DataManager.GetBuildingLevelDatas(data.ID);
            // A worker is claimed by the first building, in table order, whose level data names
            // it. Later references to the same worker are skipped, so every worker maps to exactly
            // one building.
            foreach (BuildingLevelData levelData in levelDatas.list)
            {
                if (levelData.Worker == 0)
                    continue;
                if (workerToBuilding.ContainsKey((WorkerId)levelData.Worker) == false)
                {
                    workerToBuilding.Add((WorkerId)levelData.Worker, (BuildingId)data.ID);
                    if (buildingToWorker.ContainsKey((BuildingId)data.ID) == false)
                        buildingToWorker.Add((BuildingId)data.ID, new List<WorkerId>());
                    buildingToWorker[(BuildingId)data.ID].Add((WorkerId)levelData.Worker);

                    // The worker's product is always recorded under resourceToBuilding, but for
                    // building 1001 the building-side list gets Civilian instead of that product.
                    resourceToBuilding.Add(workerToResource[(WorkerId)levelData.Worker], (BuildingId)data.ID);
                    if (buildingToResource.ContainsKey((BuildingId)data.ID) == false)
                        buildingToResource.Add((BuildingId)data.ID, new List<ResourceId>());
                    if (data.ID == 1001) {//house
                        buildingToResource[(BuildingId)data.ID].Add(ResourceId.Civilian);
                    } else {
                        buildingToResource[(BuildingId)data.ID].Add(workerToResource[(WorkerId)levelData.Worker]);
                    }
                }
            }
        }

        CityLevelDatas cityLevelDatas = DataManager.GetCityLevelDatas();
        foreach (CityLevelData data in cityLevelDatas.list)
        {
            // A resource, soldier or building listed at several city levels would be added twice
            // and throw. Each id must appear only once across all levels.
            foreach (int equipId in data.UnlockResourceArray)
            {
                if (equipId != 0)
                {
                    equipUnlockTable.Add((ResourceId)equipId, data.Level);
                }
            }

            foreach (int soldierId in data.UnlockSoldierArray)
            {
                if (soldierId != 0)
                {
                    soldierUnlockTable.Add((SoldierId)soldierId, data.Level);
                }
            }

            foreach (int buildingId in data.UnlockBuildingArray)
            {
                if (buildingId != 0)
                {
                    buildingUnlockTable.Add((BuildingId)buildingId, data.Level);
                }
            }
        }
    }

    /// <summary>
    /// Builds the runtime object graph in dependency order. Resources come first and are linked by
    /// consumption. Then workers, then buildings joined to their workers and resources through
    /// buildingToWorker and workerToResource. Then soldiers, heroes and props. Workers and soldiers
    /// report population changes back to PopulationCountChanged.
    /// </summary>
    public void CreateBuildingWorkerResourceHeroSoldierProp()
    {
        Debug.Log("初始化游戏数据结构");
        Debug.Log("=>Resource Data");
        resourceDatas = DataManager.GetResourceDatas();
        foreach (ResourceData data in resourceDatas.list)
        {
            Resource resource = new Resource((ResourceId)data.ID);
            resources.Add(resource.Id, resource);
        }

        foreach (KeyValuePair<ResourceId, Resource> pair in resources)
        {
            for (int i = 0; i < pair.Value.ResourceData.ConsumeResourceList.Count; i++)
            {
                if (pair.Value.ResourceData.ResourceType == 2 || pair.Value.ResourceData.ConsumeResourceList[i].d1 == 0)
                    continue;
                pair.Value.fromResourceIdList.Add((ResourceId)pair.Value.ResourceData.ConsumeResourceList[i].d1);
                pair.Value.fromResourceAmountList.Add(pair.Value.ResourceData.ConsumeResourceList[i].d2);

                resources[(ResourceId)pair.Value.ResourceData.ConsumeResourceList[i].d1].toResourceIdList.Add(pair.Key);
                resources[(ResourceId)pair.Value.ResourceData.ConsumeResourceList[i].d1].toResourceAmountList.Add(1);
            }
        }

        //资源数据同步缓存
        lastResourceCountBeforeSync = new Dictionary<Resource, int>(resources.Count);

        Debug.Log("=>Worker Data");
        foreach (WorkerData data in workerDatas.list)
        {
            Worker worker = new Worker((WorkerId)data.ID);
            worker.Event_PopulationCountChanged += PopulationCountChanged;
            workers.Add(worker.Id, worker);
        }

        Debug.Log("=>Building Data");
        foreach (BuildingData data in buildingDatas.list)
        {
            Building building = new Building((BuildingId)data.ID, 0);
            buildings.Add(building.Id, building);
            building.Event_NewBuilt += BuildingBuilt;
            if (buildingToWorker.ContainsKey(building.Id))
            {
                foreach (WorkerId wId in buildingToWorker[building.Id])
                {
                    Worker worker = workers[wId];
                    building.Workers.Add(worker);
                    worker.Building = building;

                    // The Civilian worker is attached to its building, but it gets no resource
                    // link. The civilian count lives on the Civilian worker and on the Civilian
                    // resource, which the sync code keeps equal.
                    if (wId != WorkerId.Civilian)
                    {
                        Resource resource = resources[workerToResource[wId]];
                        building.Resources.Add(resource);
                        worker.Resource = resource;
                        resource.Building = building;
                        resource.Worker = worker;
                    }
                }
            }
        }
        Debug.Log("=>Soldier Data");
        foreach (SoldierData data in DataManager.GetSoldierDatas().list)
        {
            Soldier soldier = new Soldier((SoldierId)data.ID, false);
            soldiers.Add(soldier.Id, soldier);
            soldier.Event_PopulationCountChanged += PopulationCountChanged;
            // Changes in any soldier's invade storage, in fighting power or in heroes, trigger
            // Player.RenewTotalFightingPower.
            soldier.InvadeSoldierStorage.Event_FightingPower_Changed += Player.RenewTotalFightingPower;
            soldier.InvadeSoldierStorage.Event_Heros_Changed += Player.RenewTotalFightingPower;
        }
		
		Hero.InitHeroTrainDatas();

        Debug.Log("=>Hero Data");
        foreach (HeroData data in DataManager.GetHeroDatas().list)
        {
            Hero hero = new Hero((HeroId)data.ID, 0, false);
            hero.Event_Gain += GainHero;
            hero.Event_Lose += LoseHero;
            heros.Add(hero.Id, hero);
            heroSouls.Add(hero.Id, hero.HeroSoul);
        }

        // Counts only heroes whose data type is 1 or 3. Heroes of other types exist in the
        // registry but are excluded from this total.
        totalAvailableHeroCount = 0;
        foreach (KeyValuePair<HeroId, Hero> pair in heros)
        {
            if (pair.Value.HeroData.Type == 1 || pair.Value.HeroData.Type == 3) // can be recruited
                totalAvailableHeroCount++;
        }

        Debug.Log("=>Prop Data");
        propDatas = DataManager.GetPropDatas();
        foreach (PropData data in propDatas.list)
        {
            Prop prop = new Prop((PropId)data.ID);
            props.Add(prop.Id, prop);
            // Each prop's resource joins the shared resource dictionary after the production graph
            // was built, so prop resources have no from/to links. A prop resource id that collides
            // with a table resource id would throw here.
            resources.Add(prop.Resource.Id, prop.Resource);
        }

        Debug.Log("数据结构构建完成");
    }

    // Update is called once per frame
    public void Update()
    {
		// The network layer is updated every frame, even before a game state is set. Simulation,
		// events and player and task updates run only when gameState is not None.
		NetworkManager.Instance.Update();
        
        if (gameState != GameState.None)
        {
            UpdateBuilding();

            Event_Update();

            Player.Update();
            Task_Old.Update();
        }
    }
	
	/// <summary>
	/// Restarts the 60-second sync countdown from zero.
	/// </summary>
	public static void ResetCircleTimer()
	{
		Instance.gameCircleTimer = 0;
	}

    /// <summary>
    /// Every building updates each frame. Resource syncs are requested only while TotalWorkerCount
    /// is positive, although the timer still resets every 60 seconds.
    /// </summary>
    public void UpdateBuilding()
    {
        foreach (Building building in buildings.Values)
        {
            building.Update();
        }
        
		this.gameCircleTimer += RealTime.deltaTime;

        if (this.gameCircleTimer > 60f)
        {
            this.gameCircleTimer = 0;
			
			if (TotalWorkerCount > 0)
			{
				NetworkManager.ResourceSync(HandleResourceSyncFinish);
				// Applies the manual-collect state in the city UI on the same cycle that the sync
				// request is sent.
				UISystem.Instance.cityUI.cityContent.SyncManualCollectedResource();
			}
        }
    }

    /// <summary>
    /// Produces in rank order. All buildings whose resource has ResourceRank 1 produce first, then
    /// rank 2, up to rank 4, so lower-rank outputs exist before higher ranks consume them within
    /// one call. Resources ranked outside 1 to 4 are never produced here.
    /// </summary>
    public void BuildingProduce()
    {
        for (int z = 1; z <= 4; z++)
        {
            foreach (KeyValuePair<BuildingId, Building> pair in buildings)
            {
                // A building counts as productive when it is fully built, or when it has no build
                // state but a level above zero.
                if ((pair.Value.BuildState == BuildState.Built || (pair.Value.BuildState == BuildState.None && pair.Value.Level > 0)))
                {
                    if (pair.Value.ResId != 0 && z == resourceDatas.dict[(int)pair.Value.ResId].ResourceRank)
                    {
                        int count;
                        // House always produces with a count of 1. Other buildings use the
                        // worker's ValidCount rather than the raw population.
                        if (pair.Value.Id == BuildingId.House) {
                            count = 1;
                        } else {
                            count = GameSystem.GetValidWorkerCount(pair.Value.WorkerId);
                        }
						pair.Value.Produce(count);
                    }
                }
            }
        }
    }

	/// <summary>
	/// Applies a sync reply only when code equals CODE_OK. Resource and worker entries are read
	/// only if lastSync is present. Event_ResourceSyncFinished fires on any OK reply, with an empty
	/// list when lastSync is absent.
	/// </summary>
	public void HandleResourceSyncFinish(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
        Debug.Log(String.Format("HandleResourceSyncFinish --------------- with code:{0} data:{1}", code, data));
		if (code == NetworkManager.CODE_OK)
		{
			object infoData = null;
			List<ResourceId> deltaResIdList = new List<ResourceId>();
			if (data.TryGetValue("lastSync", out infoData))
			{
				long newestSyncTime = Convert.ToInt64(data["lastSync"]);
				// Setting the sync time also realigns the local 60-second timer to the server's
				// minute through the property setter.
				GameSystem.LastResourceSyncTime = newestSyncTime;
				if (data.TryGetValue("res", out infoData))
				{	
					JsonArray resourceList = data["res"] as JsonArray;
					foreach (JsonObject res in resourceList)
					{
						Resource testRes = Resources[(ResourceId)Convert.ToInt32(res["rid"])];
					
						deltaResIdList.Add(testRes.Id);
						
						testRes.SetCount(Convert.ToInt32(res["num"]));	
						
						// The delta is measured against the baseline from the last sync or local
						// change. Purchases and spending made through SetResourceCount or
						// ChangeResourceCount move the baseline too, so they are not shown again
						// as sync gains. Example: baseline 100, server 130, so +30 is displayed
						// and the baseline becomes 130.
						int lastCount = lastResourceCountBeforeSync[testRes];
						int deltaCount = testRes.ResourceCount - lastCount;
						lastResourceCountBeforeSync[testRes] = testRes.ResourceCount;
						
						if (deltaCount != 0) {
                            UISystem.DisplayResourceChanged(testRes, deltaCount);
                        }
					}
					// Keeps the civilian worker population equal to the synced Civilian resource,
					// because totals and dispatching read the worker.
					Workers[WorkerId.Civilian].PopulationCount = Resources[ResourceId.Civilian].ResourceCount;
				}
				
				if (data.TryGetValue("worker", out infoData))
				{
					JsonArray workerList = data["worker"] as JsonArray;
					foreach (JsonObject worker in workerList)
					{
						// Writes only the hungry count for each listed worker; population counts
						// are left unchanged.
						Workers[(WorkerId)Convert.ToInt32(worker["wid"])].
								HungeryPopulationCount = Convert.ToInt32(worker["hungry"]);
					}
				}
			}

			Event_ResourceSyncFinished(deltaResIdList);
		}
	}

    /// <summary>
    /// Computes the real produce rate.
    /// <para>for example: compute food ,heavy armor and cavalry produce rate ,need to consider the food's consume rate of workers and soldiers</para>
    /// </summary>
    public void ComputeRealProduceRate()
    {
        // The first pass must finish before the second one. It overwrites each type-1 rate with
        // gross output, and the second pass then subtracts consumption from those rates. Running
        // them interleaved would erase subtractions already made.
        foreach (KeyValuePair<ResourceId, Resource> pair in Resources)
        {
            if (pair.Value.ResourceData.ResourceType == 1)
            {
                pair.Value.ProduceRate = ResProducePerMinute(pair.Key);
            }
        }

        foreach (KeyValuePair<ResourceId, Resource> pair in Resources)
        {
            if (pair.Value.ResourceData.ResourceType == 1)
            {
                ResConsumePerMinute(pair.Key);
            }
        }

        // Food is reduced last by what every worker group and soldier group eats: per-unit food
        // times population. Example: 20 workers eating 2 each reduce the food rate by 40.
        foreach (KeyValuePair<WorkerId, Worker> pair in Workers)
        {
            Resources[ResourceId.Food].ProduceRate -= pair.Value.ConsumeFoodSingleCount * pair.Value.PopulationCount;
        }

        foreach (KeyValuePair<SoldierId, Soldier> pair in Soldiers)
        {
            Resources[ResourceId.Food].ProduceRate -= pair.Value.ConsumeFoodSingleCount * pair.Value.PopulationCount;
        }
    }

    /// <summary>
    /// Reses the produce per minute.
    /// <para>object type resource production rate</para>
    /// </summary>
    /// <returns>The produce per minute.</returns>
    /// <param name="id">Identifier.</param>
    public int ResProducePerMinute(ResourceId id)
    {
        // Resources with no producing building yield 0. Type-1 buildings add HeroImpact in
        // thousandths to the base speed. Example: speed 3, HeroImpact 500, 4 workers gives (3 +
        // 0.5) * 4 = 14 after truncation.
        if (resourceToBuilding.ContainsKey(id))
        {
            Building building = buildings[resourceToBuilding[id]];
            float rate = building.BuildingLevelData.ProduceSpeed;
            if (building.BuildingData.Type == 1)
            {
                rate += building.HeroImpact * 0.001f;
            }
            // Civilian output does not scale with a worker count; it is the building rate alone.
            if (id == ResourceId.Civilian)
                return (int)(rate);
            return (int)(rate * GetWorkerCount(resourceToWorker[id]));
        }
        return 0;
    }

    /// <summary>
    /// Reses the consume per minute.
    /// <para>compute the produce rate of consumed resources</para>
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void ResConsumePerMinute(ResourceId id)
    {
        int babyProduce = ResProducePerMinute(id);
        foreach (Pair<int, int> consumeRes in Resources[id].ResourceData.ConsumeResourceList)
        {
            Resource resource = Resources[(ResourceId)consumeRes.d1];
            resource.ProduceRate -= babyProduce * consumeRes.d2;
        }
    }

    /// <summary>
    /// Resources unlocks with the city and return how many new equip resource are unlocked.
    /// </summary>
    /// <returns>The unlock state.</returns>
    /// <param name="cityLevel">City level.</param>
    public static int ResourceUnlockState(int cityLevel)
    {
        // Re-evaluates every table entry. Entries at or below cityLevel are unlocked and entries
        // above it are locked again. Only transitions from locked to unlocked are counted.
        // Example: table {A:3, B:5}, level 4, A previously locked gives 1, and B ends locked.
        int newUnlockCount = 0;
        if (equipUnlockTable == null) {
            Debug.LogWarning(">>>> equipUnlockTable is null");
        }
        Debug.LogWarning(">>> cityLevel : " + cityLevel);
        foreach (KeyValuePair<ResourceId, int> pair in equipUnlockTable)
        {
            if (pair.Value <= cityLevel)
            {
                if (!Resources[pair.Key].Unlocked)
                {
                    newUnlockCount++;
                }
                Resources[pair.Key].Unlocked = true;
            }
            else {
                Resources[pair.Key].Unlocked = false;
            }
        }
        return newUnlockCount;
    }

    /// <summary>
    /// Soldiers unlocks with the city and return how many new soldier are unlocked.
    /// </summary>
    /// <returns>The unlock state.</returns>
    /// <param name="cityLevel">City level.</param>
    public static int SoldierUnlockState(int cityLevel)
    {
        int newUnlockCount = 0;
        foreach (KeyValuePair<SoldierId, int> pair in soldierUnlockTable)
        {
            if (pair.Value <= cityLevel)
            {
                if (!Soldiers[pair.Key].Unlocked)
                {
                    newUnlockCount++;
                }
                Soldiers[pair.Key].Unlocked = true;
            }
            else
            {
                Soldiers[pair.Key].Unlocked = false;
            }
        }
        return newUnlockCount;
    }

    /// <summary>
    /// A worker counts as unlocked once its building has a level above zero. An id missing from
    /// workerToBuilding throws KeyNotFoundException from the indexer.
    /// </summary>
    public bool WorkerIsUnlock(WorkerId id)
    {
        if (workerToBuilding[id] != 0 && buildings[workerToBuilding[id]].Level > 0)
        {
            return true;
        }
        return false;
    }

    //初始化数据时使用
    public static Soldier ConstructSoldier(JsonObject armyData, bool begin)
    {
        // Builds a new detached Soldier from JSON instead of returning the registry entry. The
        // flag passed as true distinguishes it from the registry objects created with false in
        // CreateBuildingWorkerResourceHeroSoldierProp.
        SoldierId sId = (SoldierId)Convert.ToInt32(armyData["sid"]);

        Soldier sSoldier = new Soldier(sId, true);
        // When begin is true the count comes from the "begin" field, otherwise from "num". Both
        // are required keys for the chosen branch, while the level, evolution and skill fields are
        // optional.
        if (!begin)
        {
            sSoldier.PopulationCount = Convert.ToInt32(armyData["num"]);
        }
        else
        {
            sSoldier.PopulationCount = Convert.ToInt32(armyData["begin"]);
        }

        if (armyData.ContainsKey("trainLv"))
        {
            sSoldier.Level = Convert.ToInt32(armyData["trainLv"]);
        }

        if (armyData.ContainsKey("elv"))
        {
            sSoldier.ELevel = Convert.ToInt32(armyData["elv"]);
        }

        if (armyData.ContainsKey("skills"))
        {
            sSoldier.SetOwnedSkill(Convert.ToString(armyData["skills"]));
        }

        return sSoldier;
    }

    public static Hero ConstructHero(JsonObject heroData)
    {
        // Accepts both key spellings, hid/hlv and heroid/herolv. With no id key it returns null,
        // and with no level key the level stays 0.
        HeroId heroId = (HeroId)0;
        if (heroData.ContainsKey("hid"))
        {
            heroId = (HeroId)Convert.ToInt32(heroData["hid"]);
        }
        else if (heroData.ContainsKey("heroid"))
        {
            heroId = (HeroId)Convert.ToInt32(heroData["heroid"]);
        }
        else
        {
            return null;
        }

        int level = 0;
        if (heroData.ContainsKey("hlv"))
        {
            level = Convert.ToInt32(heroData["hlv"]);
        }
        else if (heroData.ContainsKey("herolv"))
        {
            level = Convert.ToInt32(heroData["herolv"]);
        }
		
        Hero hero = new Hero(heroId, level, true);
		
		if (heroData.ContainsKey("sWisdom"))
        {
			hero.TrainWisdom = Convert.ToInt32(heroData["sWisdom"]);
		}
		
		if (heroData.ContainsKey("sLeader"))
        {
			hero.TrainLeadership = Convert.ToInt32(heroData["sLeader"]);
		}
		
		if (heroData.ContainsKey("sForce"))
        {
			hero.TrainForce = Convert.ToInt32(heroData["sForce"]);
		}

        if (heroData.ContainsKey("star")) {
            hero.ELevel = Convert.ToInt32(heroData["star"]);
        }
		
		if (heroData.ContainsKey("tAltar"))
		{
			hero.SetSacrificeBuffEndTime(Convert.ToInt64 (heroData["tAltar"]));
        }

        return hero;
    }

    /// <summary>
    /// Only armies with a positive position produce a Soldier. Their heroes go into the invade
    /// storage when storageType is 1 and into the attack-city storage for any other value.
    /// </summary>
    public static List<Soldier> ConstructSolderList(JsonArray armyDatas, int storageType) {

        List<Soldier> result = new List<Soldier>(5);

        foreach (JsonObject armyData in armyDatas)
        {
            Soldier sSoldier = null;

            if (Convert.ToInt32(armyData["pos"]) > 0)
            {
                sSoldier = ConstructSoldier(armyData, false);
                result.Add(sSoldier);
            }

            if (sSoldier != null)
            {
                //处理将领
                JsonArray heroArray = armyData["heros"] as JsonArray;

                foreach (JsonObject heroData in heroArray)
                {
                    Hero hero = null;
                    hero = ConstructHero(heroData);

                    if (storageType == 1) // invade
                        sSoldier.InvadeSoldierStorage.AddHero(hero);
                    else                  // attack city
                        sSoldier.AttackCityPreparedSoldierStorage.AddHero(hero);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Applies the same pos &gt; 0 filter in the same order as ConstructSolderList, so index i here
    /// is the position of element i in that list.
    /// </summary>
    public static List<int> ConstructSolderPosList(JsonArray armyDatas) {

        List<int> result = new List<int>();

        foreach (JsonObject armyData in armyDatas)
        {
            if (Convert.ToInt32(armyData["pos"]) > 0)
            {
                result.Add(Convert.ToInt32(armyData["pos"]));
            }
        }

        return result;
    }

    /// <summary>
    /// Each storage recomputes its fighting power before it is read, so the sum reflects current
    /// heroes and counts. A null list yields 0.
    /// </summary>
    public static int CalculateArmyFightingForce(List<Soldier> soldiers, int storageType) {
        
        if (soldiers == null)
            return 0;

        int totalFightingForce = 0;

        if (storageType == 1) { // invade
            foreach (Soldier soldier in soldiers) {
                soldier.InvadeSoldierStorage.RenewFightingPower();
                totalFightingForce += soldier.InvadeSoldierStorage.FightingPower;
            }
        }
        else {                  // attack city
            foreach (Soldier soldier in soldiers) {
                soldier.AttackCityPreparedSoldierStorage.RenewFightingPower();
                totalFightingForce += soldier.AttackCityPreparedSoldierStorage.FightingPower;
            }
        }

        return totalFightingForce;
    }

    /// <summary>
    /// Adds each listed UI scene additively, keeping the current scene loaded.
    /// </summary>
    private void LoadScenes()
    {
        Application.LoadLevelAdditive("ActivityUIScene");
        Application.LoadLevelAdditive("ArmyGroupUIScene");
        Application.LoadLevelAdditive("ArmyInfoUIScene");
        Application.LoadLevelAdditive("ArmyTrainingUIScene");
        Application.LoadLevelAdditive("ArmyTrainChoosingUIScene");
        Application.LoadLevelAdditive("ArmyAcademyUIScene");
        Application.LoadLevelAdditive("AttackCityUIScene");
        Application.LoadLevelAdditive("AltarUIScene");
        Application.LoadLevelAdditive("BattleUIScene");
        Application.LoadLevelAdditive("BuildingUIScene");
        Application.LoadLevelAdditive("CityDetailUIScene");
        Application.LoadLevelAdditive("CityLevelUpUIScene");
        Application.LoadLevelAdditive("CityUIScene");
        Application.LoadLevelAdditive("ExchangeUIScene");
        Application.LoadLevelAdditive("ExclusiveShopUIScene");
        Application.LoadLevelAdditive("FactionBattleUIScene");
        Application.LoadLevelAdditive("GiftBagUIScene");
        Application.LoadLevelAdditive("GuideTargetUIScene");
        Application.LoadLevelAdditive("TaskUIScene");
        Application.LoadLevelAdditive("HeroChoosingUIScene");
        Application.LoadLevelAdditive("HeroDetailUIScene");
        Application.LoadLevelAdditive("HeroUIScene");
        Application.LoadLevelAdditive("HeadIconChoosingUIScene");
        Application.LoadLevelAdditive("HeroTrainingUIScene");
        Application.LoadLevelAdditive("HeroGroupUIScene");
        Application.LoadLevelAdditive("MailUIScene");
        Application.LoadLevelAdditive("MainUIScene");
        Application.LoadLevelAdditive("MarketUIScene");
        Application.LoadLevelAdditive("PlayerInfoUIScene");
        Application.LoadLevelAdditive("PopulationUIScene");
        Application.LoadLevelAdditive("PreBattleScene");
        Application.LoadLevelAdditive("RankingUIScene");
        Application.LoadLevelAdditive("RechargeActivityUIScene");
        Application.LoadLevelAdditive("RechargeActivity2UIScene");
        Application.LoadLevelAdditive("RechargeUIScene");
        Application.LoadLevelAdditive("SecretShopUIScene");
        Application.LoadLevelAdditive("TournamentUIScene");
        Application.LoadLevelAdditive("VassalsUIScene");
        Application.LoadLevelAdditive("VipUIScene");
        Application.LoadLevelAdditive("WorkshopUIScene");
        Application.LoadLevelAdditive("WorldChatUIScene");
		Application.LoadLevelAdditive("FactionBattleShopUIScene");
    }

    /// <summary>
    /// Subscribed to each building's Event_NewBuilt, so every newly finished building raises the
    /// building total by one.
    /// </summary>
    private void BuildingBuilt(Building building)
    {
        TotalBuildingCount++;
    }

    /// <summary>
    /// The subtotal must be refreshed before ComputeTotalPopulation, because the population total
    /// is read from TotalWorkerCount and TotalSoldierCount. Other Population types skip straight to
    /// the population total.
    /// </summary>
    private void PopulationCountChanged(Population population)
    {
        if (population is Worker)
        {
            ComputeTotalWorker();
        }
        else if (population is Soldier)
        {
            ComputeTotalSoldier();
        }
        ComputeTotalPopulation();
    }

    /// <summary>
    /// A hero gained twice is stored once, so the owned count does not double, but the
    /// count-changed event fires on every call.
    /// </summary>
    private void GainHero(Hero hero)
    {
        if (!ownedHeroDict.ContainsKey(hero.Id))
        {
            ownedHeroDict.Add(hero.Id, true);
        }

        if (Instance.Event_OwnedHeroCountChanged != null)
            Instance.Event_OwnedHeroCountChanged();
    }

    private void LoseHero(Hero hero)
    {
        ownedHeroDict.Remove(hero.Id);
        if (Instance.Event_OwnedHeroCountChanged != null)
            Instance.Event_OwnedHeroCountChanged();
    }

    /// <summary>
    /// Sums the level of every building, unbuilt ones at level 0 included, and raises
    /// Event_TotalOwnedBuildingLevelChanged.
    /// </summary>
    private void RenewCurrentTotalBuildingLevel()
    {
        int result = 0;
        foreach (KeyValuePair<BuildingId, Building> buildingInfo in Buildings)
        {
            result += buildingInfo.Value.Level;
        }
        totalOwnedBuildingLevel = result;

        if (Event_TotalOwnedBuildingLevelChanged != null)
            Event_TotalOwnedBuildingLevelChanged();
    }

    private void OnApplicationPause(bool paused)
    {
        Debug.Log("OnApplicationPause:" + paused.ToString());
        // On resume, forces an exit when the saved entry date is on a different calendar day, or
        // on the same day but on the other side of 05:00, and it is now 05:00 or later. Example:
        // entered 04:30 and resumed 05:10 the same day gives a forced quit.
        if (!paused)
        {
            System.DateTime lastEnterGameTime = PlayerProfile.LoadEnterGameDate();
            System.DateTime todayEnterGameTime = DateTime.Now;
            bool needForceQuit = true;
            if (lastEnterGameTime.Year == todayEnterGameTime.Year
                && lastEnterGameTime.Month == todayEnterGameTime.Month
                && lastEnterGameTime.Day == todayEnterGameTime.Day)
            {
                if (lastEnterGameTime.Hour >= 5 && todayEnterGameTime.Hour >= 5
                    || lastEnterGameTime.Hour < 5 && todayEnterGameTime.Hour < 5)
                {
                    needForceQuit = false;
                }
            }
            if (needForceQuit && todayEnterGameTime.Hour >= 5)
            {
                Debug.Log("Force quit game ,do it!");
                UISystem.ExitGame(true);
            }
            else
            {
                NotificationManager.CleanNotification(true);
                NetworkManager.needUpdateServerTime = true;
            }

            // While running, the screen never sleeps and the frame target is 30. On pause the
            // screen follows system settings, and the target drops to 1 only in the EnterGame
            // state.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Application.targetFrameRate = 30;
            // Pause and resume are reported, and the initial UI is notified, only outside the
            // EnterGame state.
            if (GameManager.GameState != GameManager.State.EnterGame)
            {
                GameStateReporter.ReportGameState(ReportedGameState.GameLaunchResume);
            }
            if (GameManager.GameState != GameManager.State.EnterGame && UISystem.Instance.initialUI != null)
                UISystem.Instance.initialUI.OnGameResume();
        }
        else {
            NotificationManager.StartNotification();

            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            if (GameManager.GameState == GameManager.State.EnterGame)
            {
                Application.targetFrameRate = 1;
            }
            else
            {
                Application.targetFrameRate = 30;
            }
            if (GameManager.GameState != GameManager.State.EnterGame)
            {
                GameStateReporter.ReportGameState(ReportedGameState.GameLaunchPause);
            }
            if (GameManager.GameState != GameManager.State.EnterGame && UISystem.Instance.initialUI != null)
                UISystem.Instance.initialUI.OnGamePause();
        }
    }

    /// <summary>
    /// Entry point for native messages: the exact string "pause" means paused, and any other value
    /// is treated as a resume.
    /// </summary>
    private void OnCustomApplicationPause(string paused)
    {
        Debug.Log("OnCustomApplicationPause:" + paused.ToString());
        OnApplicationPause(paused.Equals("pause"));
    }

    /// <summary>
    /// Always resumes, whatever string arrives.
    /// </summary>
    private void OnCustomApplicationResume(string paused)
    {
        Debug.Log("OnCustomApplicationResume:" + paused.ToString());
        OnApplicationPause(false);
    }

    private void HandleUnityLog(string logString, string stackTrace, LogType type)
    {
        if (unityLogAction != null) 
        {
            unityLogAction(logString, stackTrace, type);
        }
    }

    #region GameSystem InitialSyncing

    /// <summary>
    /// Requires the keys player, daily, building, worker, army, heros, soldierEvolve, resource and
    /// serverTime; halo and pid are optional. Resources are synced after workers so the Civilian
    /// worker can mirror the Civilian resource. Totals and production rates are computed only after
    /// every count is loaded.
    /// </summary>
    public static void RefreshReEnterGameData(JsonObject data)
    {
        JsonObject playerData = data["player"] as JsonObject;
        Player.InitSyncPlayerData(playerData);

        JsonObject dailyData = data["daily"] as JsonObject;
        Player.InitSyncDailyData(dailyData);

        UISystem.Instance.activityUI.RefreshChiBaoZi();

        if (data.ContainsKey("halo"))
        {
            JsonArray haloData = data["halo"] as JsonArray;
            Player.InitSyncPetHaloData(haloData);
        }

        if (data.ContainsKey("pid"))
        {
            Player.PlatformId = Convert.ToInt32(data["pid"]);
        }

        JsonArray buildingArray = data["building"] as JsonArray;
        InitSyncBuildingData(buildingArray);
        UISystem.Instance.buildingUI.UpdateAllBottomInfo();

        JsonArray workerArray = data["worker"] as JsonArray;
        InitSyncWorkerData(workerArray);

        JsonArray armyArray = data["army"] as JsonArray;
        InitSyncArmyData(armyArray);

        JsonArray heroArray = data["heros"] as JsonArray;
        InitSyncHeroData(heroArray);

        JsonArray soldierEvolutionArray = data["soldierEvolve"] as JsonArray;
        InitSyncSoldierEvolutionData(soldierEvolutionArray);

        JsonArray resourceArray = data["resource"] as JsonArray;
        InitSyncResourceData(resourceArray);

        // The server time is set before the local time. From then on, GetCurrentServerTime adds
        // the local time elapsed since this point.
        GameStartServerTime = Convert.ToInt64(data["serverTime"]);
        GameStartLocalTime = DateTime.Now;

        ComputeTotalPopulation();
        Instance.ComputeRealProduceRate();

        UISystem.Instance.marketUI.RefreshRandomShopItemsFreely();

        if (Instance.Event_ReenterGame_Finished != null)
            Instance.Event_ReenterGame_Finished();
    }

    public static void InitSyncBuildingData(JsonArray buildingArray)
    {
        int aliveBuildingCount = 0;

        foreach (JsonObject buildingData in buildingArray)
        {
            BuildingId buildingId = (BuildingId)Convert.ToInt32(buildingData["bid"]);
            int buildingLevel = Convert.ToInt32(buildingData["Level"]);
            int heroImpact = Convert.ToInt32(buildingData["exSpeed"]);
            int restCD = Convert.ToInt32(buildingData["CD"]);

            Building building = Buildings[buildingId];
            building.Level = buildingLevel;
            building.HeroImpact = heroImpact;

            if (building.Level > 0)
                aliveBuildingCount += 1;
            // Assigned on every iteration, so the final value is the number of entries with a
            // level above zero. Each assignment raises Event_TotalBuildingChanged.
            TotalBuildingCount = aliveBuildingCount;

            long continueTainTime = Convert.ToInt64(buildingData["tBegin"]);
            if (continueTainTime > 0)
            {
                // tBegin is in milliseconds and is converted to seconds, then the building level's
                // CD minutes are added to give the end time. Example: tBegin 1,000,000 ms and CD 5
                // give 1000 + 300 = 1300 seconds.
                building.ContinueTraining(Convert.ToInt64(continueTainTime) / 1000d
                    + building.BuildingLevelData.CD * 60);
            }
            else if (restCD <= 0)
            {
                building.BuildState = BuildState.Built;
            }
            else
            {
                needFinishCDBuilding = building;
            }
        }

        if (isFirstSyncBuildingData)
        {
            foreach (KeyValuePair<BuildingId, Building> pair in Buildings)
            {
                // Runs only on the first sync, so repeated re-entry does not stack duplicate
                // level-changed handlers on the same buildings.
                pair.Value.Event_LevelChanged += (Building changedBuilding) => Instance.RenewCurrentTotalBuildingLevel();
            }
            isFirstSyncBuildingData = false;
        }

        Instance.RenewCurrentTotalBuildingLevel();
        // Runs after the whole array is processed, so the building recorded with a positive CD
        // gets its finish-CD request only once state is loaded.
        FinishExceptionCDBuilding();
    }

    public static void FinishExceptionCDBuilding()
    {
        if (needFinishCDBuilding != null)
        {
            NetworkManager.BuildingFinishCD(needFinishCDBuilding.Id, true, needFinishCDBuilding.HandleBuildFinishCDFinish);
            needFinishCDBuilding = null;
        }
    }

    /// <summary>
    /// Marks every listed worker as unlocked and sums every listed entry, Civilian included if the
    /// server sends it. ComputeTotalWorker, by contrast, leaves Civilian out.
    /// </summary>
    public static void InitSyncWorkerData(JsonArray workerArray)
    {
        int totalWorkerCount = 0;

        foreach (JsonObject workerData in workerArray)
        {
            WorkerId workerId = (WorkerId)Convert.ToInt32(workerData["wid"]);
            int workerCount = Convert.ToInt32(workerData["num"]);

            Worker worker = Workers[workerId];
            worker.Unlocked = true;
            worker.PopulationCount = workerCount;

            totalWorkerCount += worker.PopulationCount;
        }

        TotalWorkerCount = totalWorkerCount;
    }

    public static void InitSyncResourceData(JsonArray resourceArray)
    {
        foreach (JsonObject resourceData in resourceArray)
        {
            Resource resource = null;
            // Unknown ids are logged and skipped. Known ones set both the count and the sync
            // baseline, so the first timed sync reports only changes made after this load.
            Resources.TryGetValue((ResourceId)Convert.ToInt32(resourceData["rid"]), out resource);
            if (resource != null)
            {
                resource.SetCount(Convert.ToInt32(resourceData["num"]));
                lastResourceCountBeforeSync[resource] = resource.ResourceCount;
            }
            else
            {
                Debug.LogWarning("InitSyncResourceData : invalid resourceId : " + resourceData["rid"]);
            }
        }
        Workers[WorkerId.Civilian].PopulationCount = Resources[ResourceId.Civilian].ResourceCount;
    }

    public static void InitSyncArmyData(JsonArray armyArray)
    {
        int totalSoldierCount = 0;

        // The normal position map is rebuilt from scratch on every sync. Armies past
        // PK_ARMY_MAX_COUNT are still marked selected but get no position entry. A repeated sid
        // would make Add throw.
        normalPkSoldiers.Clear();

        foreach (JsonObject armyData in armyArray)
        {
            SoldierId soldierId = (SoldierId)Convert.ToInt32(armyData["sid"]);
            Soldier sSoldier = Soldiers[soldierId];

            sSoldier.PopulationCount = Convert.ToInt32(armyData["num"]);
            sSoldier.Unlocked = true;


            if (Convert.ToInt32(armyData["pos"]) > 0)
            {
                if (normalPkSoldiers.Count < Constant.PK_ARMY_MAX_COUNT)
                    normalPkSoldiers.Add(sSoldier.Id, Convert.ToInt32(armyData["pos"]));
                sSoldier.InvadeSoldierStorage.IsSelected = true;
            }

            totalSoldierCount += sSoldier.PopulationCount;

            sSoldier.Level = Convert.ToInt32(armyData["trainLv"]);

            //only effect in first init
            if (NetworkManager.Instance.neverEnterGame)
            {
                object data;
                if (armyData.TryGetValue("tTrainEnd", out data))
                {
                    long armyTrainEndTime = Convert.ToInt64(armyData["tTrainEnd"]);
                    if (armyTrainEndTime > 0)
                    {
                        sSoldier.ContinueTraining(Convert.ToDouble(armyTrainEndTime) / 1000d);
                    }
                    else
                    {
                        sSoldier.StopTraining();
                    }
                }
            }
        }

        GameSystem.TotalSoldierCount = totalSoldierCount;

        // The mode is forced to normal so the army group UI refreshes normal positions, then it is
        // restored. Each of the two assignments raises Event_TroopModeChanged.
        bool oldCityMode = AttackCityMode;

        AttackCityMode = false;

        newNormalPkSoldiers.Clear();
        foreach (KeyValuePair<SoldierId, int> pair in normalPkSoldiers)
        {
            newNormalPkSoldiers.Add(pair.Key, pair.Value);
        }

        UISystem.Instance.armyGroupUI.RefreshArmyBattlePos();

        AttackCityMode = oldCityMode;
    }

    /// <summary>
    /// The hero registry entry is gained at the synced level, and its level is set again if Gain
    /// left it different.
    /// </summary>
    public static void InitSyncHeroData(JsonArray heroArray)
    {
        foreach (JsonObject heroData in heroArray)
        {
            HeroId heroId = (HeroId)Convert.ToInt32(heroData["heroid"]);
            Hero hero = Heros[heroId];
            int lvl = Convert.ToInt32(heroData["herolv"]);
            object tempValue;
            if (heroData.TryGetValue("star", out tempValue)) {
                hero.ELevel = Convert.ToInt32(tempValue);
            }
            SoldierId soldierId = (SoldierId)Convert.ToInt32(heroData["armyid"]);
            BuildingId buildingId = (BuildingId)Convert.ToInt32(heroData["bid"]);

            hero.Gain(lvl, true);

            if (hero.Level != lvl)
            {
                hero.Level = lvl;
            }
            
            hero.TrainForce = Convert.ToInt32(heroData["sForce"]);
            hero.TrainLeadership = Convert.ToInt32(heroData["sLeader"]);
            hero.TrainWisdom = Convert.ToInt32(heroData["sWisdom"]);

			if (heroData.ContainsKey("tAltar"))
			{
				hero.SetSacrificeBuffEndTime(Convert.ToInt64(heroData["tAltar"]));
			}

			// A free hero (busy 0) still attached to storage is detached before reassignment. The
			// later soldier or building placement then starts clean.
			if (Convert.ToInt32(heroData["busy"]) == 0 //free
			    && soldierId != SoldierId.None && buildingId != BuildingId.None
			    && hero.IHeroStorage != null)
            {
                hero.IHeroStorage.RemoveHero(hero);
            }
			
            // An army assignment takes precedence over a building assignment; a hero is placed in
            // at most one of the two.
            if (soldierId != SoldierId.None)
            {
                Soldiers[soldierId].InvadeSoldierStorage.AddHero(hero);
            }
            else if (buildingId != BuildingId.None)
            {
                Buildings[buildingId].AddHero(hero);
            }

			// Busy 3 adds the hero to the family team and flags a family team refresh. Busy 4 adds
			// it to the attack-city storage. Busy 6 only flags the attack-city army info as
			// needing a fetch.
			if (Convert.ToInt32(heroData["busy"]) == 3)
			{
				MyFamilyTeamStorage.AddHero(hero);
                UISystem.Instance.familyUI.NeedGetFamilyTeamData = true;
			}
			else if (Convert.ToInt32(heroData["busy"]) == 4)
			{
				MyAttackCityStorage.AddHero(hero);
			}
			else if (Convert.ToInt32(heroData["busy"]) == 6) {
                UISystem.Instance.attackCityUI.NeedGetArmyInfo = true;
            }
        }

        // The attack-city army info is fetched here only if that UI is already initialized.
        if (UISystem.Instance.attackCityUI.IsInited && UISystem.Instance.attackCityUI.NeedGetArmyInfo)
            UISystem.Instance.attackCityUI.GetAtkCityArmysInfo();
    }

    public static void InitSyncSoldierEvolutionData(JsonArray soldierEvolutionArray)
    {
        foreach (JsonObject soldierEvolutionData in soldierEvolutionArray)
        {
            Soldier soldier = null;
            // Unknown soldier ids are skipped. A nonzero cdend resumes the research timer with its
            // type and skill.
            if (Soldiers.TryGetValue((SoldierId)Convert.ToInt32(soldierEvolutionData["sid"]), out soldier))
            {
                soldier.ELevel = Convert.ToInt32(soldierEvolutionData["elv"]);
                soldier.SetOwnedSkill(Convert.ToString(soldierEvolutionData["skills"]));

                long cdEnd = Convert.ToInt64(soldierEvolutionData["cdend"]);
                if (cdEnd != 0)
                {
                    soldier.ContinueResearch(Convert.ToInt32(soldierEvolutionData["cdtype"]), Convert.ToInt32(soldierEvolutionData["cdskill"]), cdEnd);
                }
            }
        }
    }

	public static void InitSyncHeroSacrificeData(JsonArray heroSacrificeArray)
	{
		JsonObject heroSacrificeData = null;
		for (int i = 0; i < heroSacrificeArray.Count; i++)
		{
			heroSacrificeData = heroSacrificeArray[i] as JsonObject;
			
			HeroId heroId = (HeroId)Convert.ToInt32(heroSacrificeData["hid"]);
			Hero hero = null;
			// Heroes missing from the registry are skipped; tstop becomes the buff end time.
			if (Heros.TryGetValue(heroId, out hero))
			{
				hero.SetSacrificeBuffEndTime(Convert.ToInt64(heroSacrificeData["tstop"]));
			}
		}
	}

    public static void InitSyncHeroSoulData(JsonArray heroSoulArray)
    {
        foreach (JsonObject heroSoulData in heroSoulArray)
        {
            // The "sid" field holds a hero id here. HeroSouls is indexed directly, so an unknown
            // id throws KeyNotFoundException.
            HeroId heroId = (HeroId)Convert.ToInt32(heroSoulData["sid"]);
            int heroSoulCount = Convert.ToInt32(heroSoulData["num"]);

            HeroSoul heroSoul = HeroSouls[heroId];
            heroSoul.Count = heroSoulCount;
        }
    }


    public static void InitSyncTaskData(JsonArray taskArray)
    {
        UISystem.Instance.taskUI.InitTaskData(taskArray);
    }

    public static void InitSyncPropData(JsonArray propArray)
    {
        foreach (JsonObject propData in propArray)
        {
            Prop prop = null;
            // Unknown prop ids are logged and skipped; known ones take the synced count.
            if (Props.TryGetValue((PropId)Convert.ToInt32(propData["pid"]), out prop))
            {
                prop.PropCount = Convert.ToInt32(propData["num"]);
            }
            else
            {
                Debug.LogWarning("InitSyncPropData : invalid propId : " + propData["pid"]);
            }
        }
    }
	#endregion

    /// <summary>
    /// Excludes the Civilian worker, so the worker total counts only assigned workers. Civilians
    /// enter the population total separately.
    /// </summary>
    public static void ComputeTotalWorker()
    {
        int totalWorkerCount = 0;
        foreach (KeyValuePair<WorkerId, Worker> item in Workers)
        {
            if (item.Key != WorkerId.Civilian)
            {
                totalWorkerCount += item.Value.PopulationCount;
            }
        }
        TotalWorkerCount = totalWorkerCount;
    }

    public static void ComputeTotalSoldier()
    {
        int totalSoldierCount = 0;
        foreach (KeyValuePair<SoldierId, Soldier> item in Soldiers)
        {
            totalSoldierCount += item.Value.PopulationCount;
        }
        TotalSoldierCount = totalSoldierCount;
    }

    public static void ChangeState(GameState newState)
    {
        Instance.gameState = newState;
    }

    public static void ComputeTotalPopulation()
    {
        // Population is assigned workers, plus soldiers, plus civilians. Example: 30 workers, 50
        // soldiers and 20 civilians give 100.
        TotalPopulation = TotalWorkerCount + TotalSoldierCount + Workers[WorkerId.Civilian].PopulationCount;
    }

    public static int GetWorkerLimit()
    {
        return Instance.buildings[BuildingId.House].WorkerLimit;
    }

    public static int GetStoreHouseLimit() {
        // Capacity is the storehouse effect value scaled by HeroImpact in thousandths. Example:
        // EffectValue 10000 and HeroImpact 200 give 10000 * 1.2 = 12000.
        return (int) ( Instance.buildings[BuildingId.StoreHouse].BuildingLevelData.EffectValue 
            * (1 + Instance.buildings[BuildingId.StoreHouse].HeroImpact/1000f) );
    }


    /// <summary>
    /// Moves people between civilians and a job. A positive count hires and a negative count
    /// dismisses, and production rates are recomputed at the end. Example: 10 civilians, 3 workers,
    /// limit 8, count 7 gives an overflow of 10 &gt; 8. The worker count becomes 8 and civilians
    /// drop by 5 to 5.
    /// </summary>
    public static void DispatchWorker(WorkerId workerId, int count)
    {
        if (workerId == WorkerId.Civilian)
            return;

        int civilianCount = GetWorkerCount(WorkerId.Civilian);
        if (count > civilianCount)
        {
            count = civilianCount;
        }

        BuildingId buildingId = workerToBuilding[workerId];
        int limit = Instance.buildings[buildingId].WorkerLimit;
        int peopleCount = GetWorkerCount(workerId) + count;

        if (peopleCount <= limit)
        {
            // Dismissing more than are employed clamps to zero and returns only the employed
            // people. Example: 3 workers and count -5 give peopleCount -2, which becomes 0, and
            // civilians rise by 3.
            if (peopleCount < 0)
            {
                peopleCount = 0;
                count = -GetWorkerCount(workerId);
            }
            SetWorkerCount(workerId, peopleCount);
            SetWorkerCount(WorkerId.Civilian, civilianCount - count);
            // The Civilian resource is also written so it stays equal to the Civilian worker; this
            // call also refreshes the sync baseline.
            SetResourceCount(ResourceId.Civilian, civilianCount - count);
        }
        else
        {
            int extraPeopleCount = limit - GetWorkerCount(workerId);
            SetWorkerCount(workerId, limit);
            SetWorkerCount(WorkerId.Civilian, civilianCount - extraPeopleCount);
            SetResourceCount(ResourceId.Civilian, civilianCount - extraPeopleCount);
        }

        Instance.ComputeRealProduceRate();
    }

    public static int GetSoldierLimit(SoldierId soldierId)
    {
        return 999;
    }

    public static int GetUnlockedArmyCount()
    {
        int result = 0;
        foreach (Soldier soldier in Soldiers.Values)
        {
            if (soldier.Unlocked)
            {
                result++;
            }
        }
        return result;
    }

    public static Dictionary<ResourceId, Resource> Resources
    {
        get
        {
            return Instance.resources;
        }
    }

    public static Dictionary<PropId, Prop> Props
    {
        get
        {
            return Instance.props;
        }
    }

    public static Dictionary<BuildingId, Building> Buildings
    {
        get
        {
            return Instance.buildings;
        }
    }

    public static Dictionary<WorkerId, Worker> Workers
    {
        get
        {
            return Instance.workers;
        }
    }

    public static Dictionary<SoldierId, Soldier> Soldiers
    {
        get
        {
            return Instance.soldiers;
        }
    }

    public static Dictionary<HeroId, Hero> Heros
    {
        get
        {
            return Instance.heros;
        }
    }

    public static Dictionary<HeroId, HeroSoul> HeroSouls
    {
        get
        {
            return Instance.heroSouls;
        }
    }

    public static GameState GameState
    {
        get
        {
            return Instance.gameState;
        }
    }
	
	public static int GetHeroCount()
    {
        return Instance.heros.Count;
    }

    /// <summary>
    /// Returns null for an unknown id, unlike GetSoldierCount and SetSoldierCount, which index
    /// directly and throw.
    /// </summary>
    public static Soldier GetSoldier(SoldierId soldierID)
    {
        if (Instance.soldiers.ContainsKey(soldierID))
        {
            return Instance.soldiers[soldierID];
        }
        return null;
    }

    public static int GetSoldierCount(SoldierId sId)
    {
        return Instance.soldiers[sId].PopulationCount;
    }

    public static int SetSoldierCount(SoldierId sId, int count)
    {
        int soldierCount = count;
        Instance.soldiers[sId].PopulationCount = soldierCount;
        return soldierCount;
    }

    public static Building GetBuilding(BuildingId buildingID)
    {
        if (Instance.buildings.ContainsKey(buildingID))
        {
            return Instance.buildings[buildingID];
        }
        return null;
    }

    #region Counting of Worker and Resource

    public static int GetWorkerCount(WorkerId wId) {
        return Instance.workers[wId].PopulationCount;
    }

    /// <summary>
    /// ValidCount is the figure used for production in BuildingProduce, while GetWorkerCount
    /// returns the full population.
    /// </summary>
    public static int GetValidWorkerCount(WorkerId wId) {
        return Instance.workers[wId].ValidCount;
    }

    public static FamilyTeamStorage MyFamilyTeamStorage
    {
        get {
            return Instance.myFamilyTeamStorage;
        }
    }

	public static AttackCityStorage MyAttackCityStorage
    {
        get {
            return Instance.myAttackCityStorage;
        }
    }

    public static void SetWorkerCount(WorkerId wId, int count)
    {
        Instance.workers[wId].PopulationCount = count;
    }

    /// <summary>
    /// increase worker count
    /// </summary>
    /// <param name="wId"></param>
    /// <param name="count"></param>
    public static void IncreaseWorker(WorkerId wId, int count)
    {
        Instance.workers[wId].PopulationCount = Instance.workers[wId].PopulationCount + count;
    }

    /// <summary>
    /// get resource limit
    /// </summary>
    /// <param name="resId"></param>
    /// <returns></returns>
    public static int GetResourceLimit(ResourceId resId) {
        if (resId == ResourceId.Civilian) {
            return Instance.buildings[BuildingId.House].WorkerLimit;
        } else {
            return (int) (Instance.buildings[BuildingId.StoreHouse].BuildingLevelData.EffectValue);
        }
    }

    /// <summary>
    /// get the resource count
    /// </summary>
    /// <param name="resId"></param>
    /// <returns></returns>
    public static int GetResourceCount(ResourceId resId)
    {
        // The civilian count is read from the Civilian worker rather than the Civilian resource.
        if (resId == ResourceId.Civilian) {
            return GetWorkerCount(WorkerId.Civilian);
        }
        return Instance.resources[resId].ResourceCount;
    }

    public static bool IsResourceFull(ResourceId resId) {
        if (resId == ResourceId.Civilian) {
            return GetWorkerCount(WorkerId.Civilian) >= Instance.buildings[BuildingId.House].WorkerLimit;
        }
        // Full means the count has reached the storehouse capacity including the HeroImpact bonus,
        // the same value GetStoreHouseLimit returns.
        return ( Instance.resources[resId].ResourceCount >= (int)( Instance.buildings[BuildingId.StoreHouse].BuildingLevelData.EffectValue 
            * (1 + Instance.buildings[BuildingId.StoreHouse].HeroImpact/1000f) ) );
    }

    /// <summary>
    /// set the resource count
    /// </summary>
    /// <param name="resId"></param>
    /// <param name="count"></param>
    public static void SetResourceCount(ResourceId resId, int count)
    {
        // Civilian writes go to both the worker and the resource. The whole sync baseline is then
        // refreshed, so this local change is not shown as a gain or loss at the next sync.
        if (resId == ResourceId.Civilian) {
            SetWorkerCount(WorkerId.Civilian, count);
        }
        Instance.resources[resId].SetCount(count);

		UpdateLastResourceCountBeforeSync();
    }

    /// <summary>
    /// change resource count
    /// </summary>
    /// <param name="resId"></param>
    /// <param name="count"></param>
    public static void ChangeResourceCount(ResourceId resId, int count) {
        // Counts are clamped at zero. The Civilian branch writes only the Civilian worker, while
        // other resources go through SetResourceCount, which also refreshes the baseline.
        if (resId == ResourceId.Civilian) {
            int peopleCount = GetWorkerCount(WorkerId.Civilian) + count;
            if (peopleCount < 0) {
                SetWorkerCount(WorkerId.Civilian, 0);
            }
            else {
                SetWorkerCount(WorkerId.Civilian, peopleCount);
            }
        }
        else {
            int peopleCount = GetResourceCount(resId) + count;
            if (peopleCount < 0) {
                SetResourceCount(resId, 0);
            }
            else {
                SetResourceCount(resId, peopleCount);
            }
        }

		UpdateLastResourceCountBeforeSync();
    }
    #endregion
	
	public static double GetCurrentServerTime ()
	{
		// Server time in seconds: the starting server milliseconds plus local milliseconds elapsed
		// since entry. Example: a start of 5000 ms and 2.5 s elapsed give 7.5.
		return (GameStartServerTime + (DateTime.Now - GameStartLocalTime).TotalMilliseconds) / 1000d;
	}
	
	public static long GetCurrentServerTimeLong ()
	{
		// Same estimate kept in whole milliseconds.
		return GameStartServerTime + (long)((DateTime.Now - GameStartLocalTime).TotalMilliseconds);
	}
	
	public static long GameStartServerTime {
		get { return Instance.gameStartServerTime; }
		set { Instance.gameStartServerTime = value;
			
			// Converts the epoch-based millisecond timestamp to a local date and records its month
			// and day on Player.
			System.DateTime time = new System.DateTime(1970, 1, 1).ToLocalTime ();
			System.DateTime dt = time.AddMilliseconds(Instance.gameStartServerTime);
			Player.TodayMonthId = dt.Month;
			Player.TodayDayId = dt.Day;
		}
	}
	
	public static DateTime GameStartLocalTime {
		get { return Instance.gameStartLocalTime; }
		set { Instance.gameStartLocalTime = value; }
	}
	
	public static float RealTimeWhenGetServerTime {
		get { return Instance.realTimeWhenGetServerTime; }
		set { Instance.realTimeWhenGetServerTime = value; }
	}

    #region Dynamic refreshing GameSystem Variables

    /// <summary>
    /// Every set raises Event_TotalBuildingChanged, even when the value is unchanged.
    /// </summary>
    public static int TotalBuildingCount {
            get { return SecurityTool.DecryptInt(Instance.totalBuildingCount); }
            set { Instance.totalBuildingCount = SecurityTool.EncryptInt(value);
                  if (Instance.Event_TotalBuildingChanged != null)
                      Instance.Event_TotalBuildingChanged();
            }
        }

    public static int TotalOwnedBuildingLevel
    {
        get
        {
            return Instance.totalOwnedBuildingLevel;
        }
    }

    public static int TotalPopulation
    {
            get { return SecurityTool.DecryptInt(Instance.totalPopulation); }
            set { Instance.totalPopulation = SecurityTool.EncryptInt(value);
                  if (Instance.Event_TotalPopulationChanged != null)
                      Instance.Event_TotalPopulationChanged();
            }
        }

    /// <summary>
    /// Reads and writes go to the attack-city map or the normal map according to AttackCityMode at
    /// the time of the call.
    /// </summary>
    public static Dictionary<SoldierId, int> NewPkSoldiers {
        get {
            if (AttackCityMode)
                return newAttackCityPkSoldiers;
            return newNormalPkSoldiers;
        }
        set {
            if (AttackCityMode)
                newAttackCityPkSoldiers = value;
            else
                newNormalPkSoldiers = value;
        }
    }

    public static int ArmyBattlePos {
        get {
            if (AttackCityMode)
                return attackCityArmyBattlePos;
            return normalArmyBattlePos;
        }
        set {
            if (AttackCityMode)
                attackCityArmyBattlePos = value;
            else
                normalArmyBattlePos = value;
        }
    }

    public static int TotalPopulationLimit {
            get { return Buildings[BuildingId.House].WorkerLimit; }
        }

    public static int TotalWorkerCount
    {
            get { return SecurityTool.DecryptInt(Instance.totalWorkerCount); }
            set { Instance.totalWorkerCount = SecurityTool.EncryptInt(value);
                  if (Instance.Event_TotalWorkerChanged != null)
                      Instance.Event_TotalWorkerChanged();
            }
        }

    public static int TotalSoldierCount
    {
            get { return SecurityTool.DecryptInt(Instance.totalSoldierCount); }
            set { Instance.totalSoldierCount = SecurityTool.EncryptInt(value);
                  if (Instance.Event_TotalSoldierChanged != null)
                      Instance.Event_TotalSoldierChanged();
            }
        }

    public static int CurrentOwnedHeroCount {
            get { return Instance.ownedHeroDict.Count; }
        }

    public static int TotalAvailableHeroCount
    {
        get
        {
            return Instance.totalAvailableHeroCount;
        }
    }

    #endregion

    /// <summary>
    /// Copies the current count of every resource into the baseline that HandleResourceSyncFinish
    /// compares against.
    /// </summary>
    public static void UpdateLastResourceCountBeforeSync() {
        foreach (Resource resource in Resources.Values) {
			lastResourceCountBeforeSync[resource] = resource.ResourceCount;
        }
    }

    /// <summary>
    /// Counts normal-mode position entries whose invade storage is not empty; attack-city positions
    /// are not counted.
    /// </summary>
    public static int ValidPkSoldierCount() {
        int validSoldierCount = 0;
        foreach (SoldierId sId in normalPkSoldiers.Keys) {
            if (GameSystem.Soldiers[sId].InvadeSoldierStorage.IsEmpty)
                continue;
            validSoldierCount++;
        }
        return validSoldierCount;
    }

    public static bool HasRobber
    {
        get
        {
            return Instance.hasRobber;
        }
        set
        {
            Instance.hasRobber = value;
        }
    }

    /// <summary>
    /// With an empty robber list the cached flag is returned unchanged. Otherwise the flag is
    /// recomputed: true if any robber is undefeated.
    /// </summary>
    public static bool HasRobberAlive() {
        if (GameSystem.robberDataList.Count <= 0)
            return HasRobber;

        foreach (Robber robber in GameSystem.robberDataList) {
            if (!robber.defeated) {
                GameSystem.HasRobber = true;
                return true;
            }
        }
        GameSystem.HasRobber = false;
        return false;
    }

    public static bool IsFistTimeEnterGame
    {
        get { return Instance.isFistTimeEnterGame; }
        set { Instance.isFistTimeEnterGame = value; }
    }

    /// <summary>
    /// Looks for a soldier that is both selected and non-empty in the storage for the chosen mode.
    /// If there is none, it shows the "has_no_army" dialog before returning false.
    /// </summary>
    public bool CheckHasArmy(bool attackCity = false) {
        bool hasArmy = false;
        if (attackCity) {
            foreach (Soldier soldierInfo in Soldiers.Values) {
                if (soldierInfo.AttackCityPreparedSoldierStorage.IsSelected && !soldierInfo.AttackCityPreparedSoldierStorage.IsEmpty) {
                    hasArmy = true;
                    break;
                }
            }
        }
        else {
            foreach (Soldier soldierInfo in Soldiers.Values)
            {
                if (soldierInfo.InvadeSoldierStorage.IsSelected && !soldierInfo.InvadeSoldierStorage.IsEmpty)
                {
                    hasArmy = true;
                    break;
                }
            }
        }

        if (!hasArmy) {
            UISystem.ShowDialog(LocalizationTool.GetText("has_no_army"), string.Empty, ConfirmStyle.Yes,
                XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
        }
        return hasArmy;
    }
}
