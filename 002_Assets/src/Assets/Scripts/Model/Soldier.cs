/*
 * Holds one troop type's client-side state: static stats from DataManager, the trained level, the
 * evolution tier (ELevel), skills, a training timer and the storages that hold its units. The
 * Level and ELevel setters are the hub. They reload train data and raise events that the
 * constructor wires to the storages' fighting-power refresh, to name and description text, and to
 * research state. Training is a NetworkManager request, then a server callback that sets the end
 * time, then a per-frame check against server time, then a finish request whose reply raises Level
 * by one. Soldiers built with isTemp true get no VIP or research hooks, an unlimited max soldier
 * count and a fixed hero cap.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SimpleJson;
using SLGSanGuo.DataClass;
using UnityEngine;

public class Soldier : Population
{
	/// <summary>
	/// HeroMaxCount returns this for temporary soldiers, whatever heroMaxCount holds.
	/// </summary>
	public const int HERO_UPPERLIMITS = 5;
	
	public virtual Action Event_Level_Changed { get; set; }
	public virtual Action Event_ELevel_Changed { get; set; }
	public Action Event_HeroMaxCount_Changed;
	public virtual Action Event_Training_Started { get; set; }
	public virtual Action Event_Training_Finished { get; set; }
	public virtual Action Event_UsedSkill_Changed { get; set; }
	public virtual Action Event_OwnedSkill_Changed { get; set; }
	public Action Event_MaxSoldierCount_Changed;
	public virtual Action Event_Research_Started { get; set; }
	public virtual Action Event_Research_Finished { get; set; }
	
    private SoldierId id;
    private SoldierData soldierData;
	private int fightingPower;

	private TrainingItem trainingItem;
	
	private string nameText;
	private string simpleNameText;
	private string descriptionText;
	
	private int level;
	private ArmyTrainData currentArmyTrainData;
	private ArmyTrainData nextArmyTrainData;
	
	private int eLevel;
	
	private bool isTraining;
    /// <summary>
    /// Compared against GameSystem.GetCurrentServerTime, so it shares that unit. StopTraining
    /// resets it to 0, which makes TrainingRemainingTime report 0.
    /// </summary>
    private double mTrainEndTime = 0;
    private double mResearchEntTime = 0;
	
	/// <summary>
	/// Starting value only. For any id but SoldierId.None the constructor replaces it through
	/// RenewHeroMaxCount.
	/// </summary>
	private int heroMaxCount = 4;
	
	private InvadeSoldierStorage invadeSoldierStorage;
	private AttackCityDispatchedSoldierStorage attackCityDispatchedSoldierStorage;
	private AttackCityPreparedSoldierStorage attackCityPreparedSoldierStorage;
	private TempSoldierStorage tempSoldierStorage;
	
	private int stockedPopulationCount;
	private int maxSoldierCount;

	// Soldier Resource Overview Info
	public List<ResourceId> requiredResourceId = new List<ResourceId>();
	/// <summary>
	/// Parallel to requiredResourceId: the constructor adds 1 here for each resource id, so index i
	/// of both lists describes the same resource.
	/// </summary>
	public List<int> requiredResourceAmount = new List<int>();
	
	/// <summary>
	/// Filled by InitSimpleNameTextList with three names whose indexes match ELevel 0, 1 and 2.
	/// </summary>
	public List<string> simpleNameTextList = new List<string>();
	
	public virtual SoldierId Id 
	{
		get { return id; }
		set { id = value; }
	}
	
	public virtual string NameText
	{
		get { return nameText; }
		set { nameText = value; }
	}

	public virtual string SimpleNameText {
		get {
			return simpleNameText;
		}
		set {
			simpleNameText = value;
		}
	}

	/// <summary>
	/// Indexed by ELevel, so ImageList needs an entry for every ELevel that is set.
	/// </summary>
	public virtual string SpriteNameText
	{ get { return soldierData.ImageList[ELevel]; } }

	public virtual string DescriptionText
	{
		get { return descriptionText; }
		set { descriptionText = value; }
	}
	
	public virtual int MaxSoldierCount
	{
		get { return maxSoldierCount; }
	}
	
	public virtual int Level
	{
		get { return level; }
		// Setting a level reloads the current and next ArmyTrainData for the soldier id, then
		// raises Event_Level_Changed. The constructor hooks that event to RenewFightingPower on
		// three of the storages.
		set
		{
			level = value;
			// The value is clamped to MaxSoldierLevel only when it exceeds it and ELevel is above
			// 1. Otherwise the given level is stored unchanged.
			if (level > MaxSoldierLevel)
			if (ELevel > 1)
				level = MaxSoldierLevel;
				

			currentArmyTrainData = DataManager.GetArmyTrainDatas(Convert.ToInt32(id)).dict[Level];
			if (currentArmyTrainData == null)
			{
				Debug.LogWarning(">>>>>>>>>>>>>>>>>>>>> " + id + "  " + level);
			}
			// At the maximum, the next data is the current data, so comparing NextArmyTrainData
			// with CurrentArmyTrainData shows no further gain.
			if (Level < MaxSoldierLevel)
			{
				nextArmyTrainData = DataManager.GetArmyTrainDatas(Convert.ToInt32(id)).dict[Level + 1];
			}
			else
			{
				Debug.LogWarning("Soldier : soldier.level Using currentArmyTrainData as nextArmyTrainData");
				nextArmyTrainData = DataManager.GetArmyTrainDatas(Convert.ToInt32(id)).dict[Level];
			}
			
			if (Event_Level_Changed != null)
			{ Event_Level_Changed(); }
		}
	}

	public virtual int ELevel {
		get {
			return eLevel;
		}
		set {
			eLevel = value;
			// Re-running the Level setter reloads train data against the new tier's
			// MaxSoldierLevel and raises Event_Level_Changed before Event_ELevel_Changed.
			Level = Level;
			if (Event_ELevel_Changed != null) {
				Event_ELevel_Changed();
			}
		}
	}
    
    // NOT SERVER DATA - CLIENT HANDLED DATA.
   
	List<int> ownedSkillIdList = new List<int>(3);
    /// <summary>
    /// A read-only wrapper: callers cannot add or remove skills through it, only through
    /// SetOwnedSkill and AddOwnedSkill.
    /// </summary>
    public virtual ReadOnlyCollection<int> OwnedSkillIdList 
	{
		get { return ownedSkillIdList.AsReadOnly(); }
	}
	
    // NOT SERVER DATA - CLIENT HANDLED DATA.
    List<int> usedSkillIdList = new List<int>(3);
	
	public virtual ReadOnlyCollection<int> UsedSkillIdList
	{
		get { return usedSkillIdList.AsReadOnly(); }
	}

	public virtual ArmyTrainData CurrentArmyTrainData
	{
		get { return currentArmyTrainData; }
	}

	public virtual ArmyTrainData NextArmyTrainData
	{
		get { return nextArmyTrainData; }
	}

	public virtual bool IsTraining
	{
		get { return isTraining; }
		set { isTraining = value; }
	}

    /// <summary>
    /// Tier base stat plus the bonus for the trained level. For example, a BaseAttack of 100 with
    /// an AttackPlus of 20 gives 120.
    /// </summary>
    public virtual int FinalAttack
    { get { return BaseAttack + CurrentArmyTrainData.AttackPlus; } }

    public virtual int FinalDefence
    { get { return BaseDefence + CurrentArmyTrainData.DefensePlus; } }
    
    public virtual int FinalHP
    { get { return BaseHP + CurrentArmyTrainData.HPPlus; } }

	public virtual int BaseAttack
	{ get { return soldierData.AttackList[ELevel]; } }

	public virtual int BaseDefence
	{ get { return soldierData.DefenceList[ELevel]; } }

	public virtual int BaseHP
	{ get { return soldierData.HPList[ELevel]; } }
	
	/// <summary>
	/// Level is zero-based, so level 0 displays as 1.
	/// </summary>
	public virtual int DisplayLevel
	{ get { return Level + 1; } }

	public override int PopulationCount
	{
		get { return stockedPopulationCount; }
		// Raises both the parameterised and parameterless population events on every set, even
		// when the value is unchanged.
		set
		{
			stockedPopulationCount = value;
			
			if (Event_PopulationCountChanged != null)
			{ Event_PopulationCountChanged(this); }
			if (Event_PopulationCountChanged_NoParameter != null)
			{ Event_PopulationCountChanged_NoParameter(); }
		}
	}

	// Because of SoldierUnlock levels - Handle when displaying soldiers
	/// <summary>
	/// Determines if it is ok to show this soldier
	/// or should it remain hidden.
	/// </summary>
	/// <value><c>true</c> if enable show; otherwise, <c>false</c>.</value>
	public bool EnableShow {
		get {
			// Hidden until unlocked, and also while the city level is below this id's entry in the
			// unlock table. With an entry of 5 and a city level of 4 it stays hidden; ids without
			// an entry are shown once unlocked.
			return Unlocked && (!GameSystem.soldierUnlockTable.ContainsKey(Id) || GameSystem.soldierUnlockTable[Id] <= City.CityLevel);
		}
	}

	public virtual float TrainingCompleteRate
	{
		get
		{
			if (isTraining)
			{
				// Elapsed share of a CD*60 span. With a CD of 10 the span is 600; with 150 left,
				// the rate is 1 - 150/600 = 0.75.
				float value = 1.0f - Convert.ToSingle((mTrainEndTime - GameSystem.GetCurrentServerTime()) / (CurrentArmyTrainData.CD * 60));
				return value;
			}
			else
			{
				return 1.0f;
			}
		}
	}
	
	public virtual int TrainingRemainingTime
	{
		get
		{
			// Negative values are clamped to 0 once the end time has passed or after StopTraining.
			int value = Convert.ToInt32(mTrainEndTime - GameSystem.GetCurrentServerTime());
			return value <= 0 ? 0 : value;
		}
	}
	
	public virtual int InstantFinishDiamondCost
	{
		get
		{
			// The time left is passed through unclamped, so a past end time gives
			// TimeToDiamondCost a negative amount.
			int value = Constant.TimeToDiamondCost(Convert.ToSingle(mTrainEndTime - GameSystem.GetCurrentServerTime()));
			return value;
		}
	}

    public virtual SoldierData SoldierData
    {
        get { return soldierData; }
    }

    public TrainingItem TrainingItem
    {
        get { return trainingItem; }
        set { trainingItem = value; }
    }

	public virtual int HeroMaxCount 
	{ 
		get 
		{
			if (mIsTemp)
				return HERO_UPPERLIMITS;
			return heroMaxCount;
		} 
		set
		{
			// Raises the event on every set, even when the count does not change.
			heroMaxCount = value;
			if (Event_HeroMaxCount_Changed != null)
			{ Event_HeroMaxCount_Changed(); }
		}
	}
	
	#region interface and change functions
	public InvadeSoldierStorage InvadeSoldierStorage
	{
		get { return invadeSoldierStorage; }
	}
	
	public AttackCityPreparedSoldierStorage AttackCityPreparedSoldierStorage
	{
		get { return attackCityPreparedSoldierStorage; }
	}
	
	public AttackCityDispatchedSoldierStorage AttackCityDispatchedSoldierStorage
	{
		get { return attackCityDispatchedSoldierStorage; }
	}
	
	public TempSoldierStorage TempSoldierStorage {
		get { return tempSoldierStorage; }
	}
	
	public int MaxSoldierLevel
	{
		// Depends on ELevel, so a tier change can move the cap that the Level setter clamps to.
		get { return soldierData.MaxLevelList[ELevel]; }
	}
	
	private bool mIsTemp;
	
	/// <summary>
	/// For SoldierId.None the body is skipped, leaving soldierData, the storages and mResource
	/// null.
	/// </summary>
	public Soldier(SoldierId whichId,bool isTemp = true)
	{
		mIsTemp = isTemp;
		if (whichId != SoldierId.None)
		{
			soldierData = DataManager.GetSoldierData((int)whichId);
            ConsumeFoodSingleCount = soldierData.ConsumeFood;

			// Update the sproto to give client side icon info.
			for (int i = 0; i < SoldierData.ResourceList.Count; ++i) {
				requiredResourceId.Add((ResourceId)SoldierData.ResourceList[i]);
				requiredResourceAmount.Add(1);
			}

			// Id must be set before Level = 0, because the Level setter looks up train data by id.
			Id = whichId;
            descriptionText = LocalizationTool.GetText(string.Format("soldier_description_{0}", (int)id));
			invadeSoldierStorage = new InvadeSoldierStorage(this);
			attackCityDispatchedSoldierStorage = new AttackCityDispatchedSoldierStorage(this);
			attackCityPreparedSoldierStorage = new AttackCityPreparedSoldierStorage(this);
			tempSoldierStorage = new TempSoldierStorage(this);
			
			// Every soldier follows city level for its hero cap. Only non-temporary soldiers
			// follow city and VIP level for their max soldier count.
			City.Instance.Event_LevelChanged += RenewHeroMaxCount;
			if (!mIsTemp)
				City.Instance.Event_LevelChanged += RenewMaxSoldierCount;
			if (!mIsTemp)
				Player.Instance.Event_VipLevelChanged += RenewMaxSoldierCount;
			
			Event_Level_Changed += invadeSoldierStorage.RenewFightingPower;
			Event_Level_Changed += attackCityPreparedSoldierStorage.RenewFightingPower;
			Event_Level_Changed += tempSoldierStorage.RenewFightingPower;

			Event_ELevel_Changed += invadeSoldierStorage.RenewFightingPower;
			Event_ELevel_Changed += attackCityPreparedSoldierStorage.RenewFightingPower;
			Event_ELevel_Changed += tempSoldierStorage.RenewFightingPower;

			Event_ELevel_Changed += RenewNameText;
			Event_ELevel_Changed += RenewSimpleNameText;
			Event_ELevel_Changed += RenewDescription;
			
			Event_Unlock += InitSoldierLevel;
			
            // Runs after the events are wired, so the storages already refresh fighting power for
            // level 0.
            Level = 0;

			RenewHeroMaxCount();
			RenewMaxSoldierCount();
			RenewNameText();
			RenewSimpleNameText();
			RenewDescription();
			InitSimpleNameTextList();

			// only for good guys.
			if (!mIsTemp) {
				// Builds one research per academy entry for this soldier. RenewResearchState is
				// then re-run on tier changes, skill changes and ArmyAcademy level changes.
				List<AcademyData> researchDataList = DataManager.GetAcademyDatasWithSoldierID(Id);
				if (researchDataList != null) {
					for (int i = 0; i < researchDataList.Count; ++i) {
						ArmyAcademyResearch research = new ArmyAcademyResearch(researchDataList[i].AcademyLevel, this);
						researchList.Add(research);
					}
				}

				Event_ELevel_Changed += RenewResearchState;
				Event_OwnedSkill_Changed += RenewResearchState;
				GameSystem.Buildings[BuildingId.ArmyAcademy].Event_LevelChanged += (Building a) => { 
					RenewResearchState();
				};
				RenewResearchState();
			}

			// Created last, once id, data and research are in place.
			mResource = new ResourceAgentForSoldier(this);
		}
	}
	
	private void InitSoldierLevel(Population p)
	{
		// When the soldier unlocks with Level below 1, level 0 is set again so the train data
		// reloads and the level event fires.
		if (Level < 1)
		{
			Level = 0;
		}
	}
	#endregion

	private void InitSimpleNameTextList() {
		simpleNameTextList.Add(LocalizationTool.GetText("soldier_name_" + Convert.ToInt32(Id).ToString()));
		simpleNameTextList.Add(LocalizationTool.GetText("soldier_name_" + Convert.ToInt32(Id).ToString() + "_" + 1.ToString()));
		simpleNameTextList.Add(LocalizationTool.GetText("soldier_name_" + Convert.ToInt32(Id).ToString() + "_" + 2.ToString()));
	}

	public virtual void RenewNameText()
	{
		string simpleName;
		// Tier 0 uses the plain name key; other tiers add the tier. For id 3 at ELevel 2 the key
		// is soldier_name_3_2, followed by the localized army suffix.
		if (ELevel == 0) { 
			simpleName = LocalizationTool.GetText("soldier_name_" + Convert.ToInt32(Id).ToString());
			nameText = string.Format("{0}{1}", simpleName, LocalizationTool.GetText("army"));
		}
		else {
			simpleName = LocalizationTool.GetText("soldier_name_" + Convert.ToInt32(Id).ToString() + "_" + ELevel.ToString());
			nameText = string.Format("{0}{1}", simpleName, LocalizationTool.GetText("army"));
		}
	}
	
	public virtual void RenewSimpleNameText()
	{
		if (ELevel == 0) { 
			simpleNameText = LocalizationTool.GetText("soldier_name_" + Convert.ToInt32(Id).ToString());
		}
		else {
			simpleNameText = LocalizationTool.GetText("soldier_name_" + Convert.ToInt32(Id).ToString() + "_" + ELevel.ToString());
		}
	}

	#region severs and client data functions
	
	/// <summary>
	/// Rechecks the state of every research of this soldier.
	/// </summary>
	public virtual void RenewResearchState()
	{
		for (int i = 0; i < researchList.Count; ++i) {
			researchList [i].CheckState ();
		}
	}

	public virtual void CheckSoldierSkill() {
	    // Rebuilds the used skills from scratch. A skill counts when an elevelUpgrade research for
	    // the current ELevel targets it and the soldier owns it.
	    usedSkillIdList.Clear();
		for (int i=0; i<researchList.Count; ++i) {
			if (researchList[i].ResearchType == ArmyAcademyResearchType.elevelUpgrade 
				&& researchList[i].SoldierTransfer == ELevel
				&& ownedSkillIdList.Contains(researchList[i].TargetSoldierSkillId))
			{	// Push the soldier ids that are valid.
				usedSkillIdList.Add(researchList[i].TargetSoldierSkillId);
			}
		}
		if (Event_UsedSkill_Changed != null) {
			Event_UsedSkill_Changed();
		}
	}

    public virtual void SetOwnedSkill(List<int> pList)
    {
        // Keeps the caller's list itself, so later changes the caller makes to it show up here.
        ownedSkillIdList = pList;
		if (Event_OwnedSkill_Changed != null)
		{
			Event_OwnedSkill_Changed();
		}

		CheckSoldierSkill ();
    }

	public virtual void SetOwnedSkill(string skillString)
	{
		if (string.IsNullOrEmpty(skillString))
		{ return; }

		List<int> skillIdList = new List<int>();
		
		// Empty pieces are skipped, so "3,,7" gives [3, 7]. A non-numeric piece makes
		// Convert.ToInt32 throw a FormatException.
		string[] skillIdStringList = skillString.Split(new char[]{','});
		for (int i = 0; i < skillIdStringList.Length; ++i)
		{
			if (string.IsNullOrEmpty(skillIdStringList[i]))
			{ continue; }

			skillIdList.Add(Convert.ToInt32(skillIdStringList[i]));
		}
		
		SetOwnedSkill(skillIdList);
	}

	public virtual void AddOwnedSkill(int skillId)
	{
		// Duplicates are ignored, but the change event and skill recheck still run.
		if (!ownedSkillIdList.Contains(skillId))
		{ ownedSkillIdList.Add(skillId); }
		if (Event_OwnedSkill_Changed != null)
		{
			Event_OwnedSkill_Changed();
		}
		CheckSoldierSkill ();
	}
	
	public virtual void RenewDescription()
	{
		if (ELevel == 0) {
			descriptionText = LocalizationTool.GetText(string.Format("soldier_description_{0}", (int)id));
		}
		else {
			descriptionText = LocalizationTool.GetText(string.Format("soldier_description_{0}_{1}", (int)id, ELevel));
		}
	}
	
	public virtual void RenewHeroMaxCount()
	{
		HeroMaxCount = Constant.CityLevelToHeroMaxCount(City.CityLevel);
	}
	
	public void RenewMaxSoldierCount()
	{
		// Temporary soldiers have no cap. Without city level data, the previous value is kept.
		if (mIsTemp)
		{
			maxSoldierCount = Int32.MaxValue;
			return;
		}
		if (City.CityLevelData == null)
		{ return; }
		
		int oldMax = maxSoldierCount;
		// The city limit is raised by the VIP percent and rounded. For example, 1000 * (1 + 0.2)
		// gives 1200.
		maxSoldierCount = Mathf.RoundToInt(City.CityLevelData.SoldierLimit * (1 + DataManager.GetVipData(Player.Vip).ArmyMaxPercent));
		// Fires only on a real change, so repeated renewals with the same inputs stay silent.
		if ((oldMax != maxSoldierCount) && (Event_MaxSoldierCount_Changed != null))
		{ Event_MaxSoldierCount_Changed(); }
	}
	
	//!!!!!! This is a method to cheat tutorial
	public void ForceSetMaxSoldierCountForTutorialUsage()
	{
		// Set without raising Event_MaxSoldierCount_Changed. The restore call below recomputes the
		// count and raises the event if it differs from 1500.
		maxSoldierCount = 1500;
	}
	
	public void RestoreMaxSoldierCountForTutorialUsage()
	{
		RenewMaxSoldierCount();
	}
	
	/// <summary>
	/// Compares two heroes by their identifiers.
	/// </summary>
	/// <returns>The difference of the identifiers.</returns>
	/// <param name="a">The first hero.</param>
	/// <param name="b">The second hero.</param>
	public static int SortById(Hero a, Hero b)
	{
		// A negative result puts a before b. For example, ids 3 and 7 give -4.
		return Convert.ToInt32(a.Id) - Convert.ToInt32(b.Id);
	}

	/// <summary>
	/// Compares two heroes by leadership.
	/// </summary>
	/// <returns>Always zero.</returns>
	/// <param name="a">The first hero.</param>
	/// <param name="b">The second hero.</param>
	public static int SortByLeadership(Hero a, Hero b)
	{
		// Removing Leadership
		return 0;
	}
	
	#region Training
	
	/// <summary>
	/// Starts the training timer.
	/// </summary>
	/// <param name="pTrainEndTime">P train end time.</param>
	protected virtual void StartTrainingTimer(double pTrainEndTime)
	{
		mTrainEndTime = pTrainEndTime;
		// Removing before adding keeps at most one UpdateTrainingTimer subscription, however often
		// the timer is restarted.
		GameSystem.Instance.Event_Update -= UpdateTrainingTimer;
		GameSystem.Instance.Event_Update += UpdateTrainingTimer;
	}
	
	/// <summary>
	/// Updates the training timer.
	/// </summary>
	protected virtual void UpdateTrainingTimer()
	{
		// Runs every frame until the end time passes, then unsubscribes so it fires only once per
		// timer.
		double leftTime = mTrainEndTime - GameSystem.GetCurrentServerTime();
		if (leftTime < 0)
		{
			GameSystem.Instance.Event_Update -= UpdateTrainingTimer;

            // While training, the server is asked to confirm; otherwise only the finished event is
            // raised.
            if (this.IsTraining)
            {
                FinishTrainingTimer();
            }
            else
            {
                if (Event_Training_Finished != null)
                { Event_Training_Finished(); }
            }
		}
	}

    protected virtual void FinishTrainingTimer()
    {
        NetworkManager.ArmyFinishTraining(this.Id, false, ArmyFinishTrainingCallback);
    }

    public virtual void StartTraining()
    {
        NetworkManager.ArmyStartTraining(this.Id, ArmyStartTrainingCallback);
    }

    public virtual void InstantFinishTraining()
    {
        NetworkManager.ArmyFinishTraining(this.Id, true, ArmyFinishTrainingCallback);
    }
	
	public virtual void ContinueTraining(double pTrainEndTime)
	{
		// Resumes training from a known end time and restarts the per-frame check.
		isTraining = true;
		StartTrainingTimer(pTrainEndTime);
		GameSystem.Instance.Event_Update -= UpdateTrainingTimer;
		GameSystem.Instance.Event_Update += UpdateTrainingTimer;
	}
	
	public virtual void StopTraining()
	{
		mTrainEndTime = 0;
        IsTraining = false;
		GameSystem.Instance.Event_Update -= UpdateTrainingTimer;
	}

    protected virtual void ArmyStartTrainingCallback(JsonObject data)
    {
		int code = Convert.ToInt32(data["code"]);
		Debug.Log("ArmyStartTrainingCallback --------------- with code:" + code + " data:" + data);
		if (NetworkManager.CODE_OK == code) {
			JsonArray newNumList = data["newNums"] as JsonArray;
			JsonArray cutRidList = data["cutRids"] as JsonArray;
			// cutRids and newNums are read as parallel arrays: the resource at index i gets the
			// count at index i.
			for (int i = 0; i < cutRidList.Count; ++i) {
				GameSystem.SetResourceCount((ResourceId)Convert.ToInt32(cutRidList[i]), Convert.ToInt32(newNumList[i]));
			}
			long trainEnd = Convert.ToInt64(data["tTrainEnd"]);
			// The server end time is divided by 1000 before it becomes the timer's end time.
			StartTrainingTimer(Convert.ToDouble(trainEnd) / 1000);
			IsTraining = true;

			if (Event_Training_Started != null) {
				Event_Training_Started();
			}
		}
    }

    protected virtual void ArmyFinishTrainingCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log("ArmyFinishTrainingCallback --------------- with code:" + code + " data:" + data);
        if (NetworkManager.CODE_OK == code)
        {
            int isInstant = Convert.ToInt32(data["isInstant"]);
            int leftTime = Convert.ToInt32(data["leftTime"]);
            int diamond = Convert.ToInt32(data["diamond"]);

            // A positive leftTime from the server restarts the timer for that remaining span
            // instead of finishing.
            if (leftTime > 0)
            {
                StartTrainingTimer(Convert.ToDouble(leftTime) + GameSystem.GetCurrentServerTime());
            }
            else
            {
                if (isInstant == 1)
                {
                    // On an instant finish, the reply's diamond value replaces the player's
                    // balance.
                    Player.YuanBao = diamond;
                }

                StopTraining();
                // StopTraining runs first, so handlers of the level and finished events see
                // IsTraining as false.
                Level += 1;
                if (Event_Training_Finished != null)
                { Event_Training_Finished(); }
            }
        }
    }
	#endregion

	#region ResearchState
	private List<ArmyAcademyResearch> researchList = new List<ArmyAcademyResearch>(6);
	public List<ArmyAcademyResearch> ResearchList {
		get {return researchList;}
	}

	/// <summary>
	/// The type and value pair must match a research in ResearchList, because GetResearch returns
	/// null otherwise.
	/// </summary>
	public void ContinueResearch(int researchType, int researchValue, long cdEnd) {
		ArmyAcademyResearch res = GetResearch(researchType, researchValue);
		res.ContinueResearch(cdEnd);
	}

	/// <summary>
	/// Matches on research type and the academy data's ResearchValue, and returns the first hit or
	/// null.
	/// </summary>
	private ArmyAcademyResearch GetResearch(int researchType, int researchValue) {
		for (int i=0; i<ResearchList.Count; ++i) {
			if ((int)ResearchList[i].ResearchType == researchType && ResearchList[i].AcademyData.ResearchValue == researchValue) {
				return ResearchList[i];
			}
		}
		return null;
	}
	#endregion
	#endregion

	private ResourceAgentForSoldier mResource;
	/// <summary>
	/// Gets the resource that points to the soldier.
	/// </summary>
	/// <value>The resource.</value>
	public Resource Resource {
		get {
			return mResource;
		}
	}
}
