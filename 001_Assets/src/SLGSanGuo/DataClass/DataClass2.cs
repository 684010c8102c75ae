/*
 * Holds game configuration tables as Unity ScriptableObject assets. Each table is a container
 * class that keeps a serialized list of row objects and a dictionary index built from that list.
 * Unity fills the list during deserialization and then calls OnAfterDeserialize. That callback
 * runs each row's Arrange step, where the table has one, and adds the row to dict under its key
 * field. Arrange turns flat columns such as Reward1..Reward4, or comma-separated strings, into
 * lists, arrays or ranges, so those derived fields are only valid after the callback has run.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using GOLib;
using GOLib.ExtendType;

namespace SLGSanGuo.DataClass
{
//============================
public class ArmyLevelDatas : ScriptableObject, ISerializationCallbackReceiver,IDatas<ArmyLevelData>
{
	/// <summary>
	/// Rows in asset order. This list is what Unity saves and reloads, and dict is built from it.
	/// </summary>
	public List<ArmyLevelData> list;
	/// <summary>
	/// Exposes list for IDatas&lt;ArmyLevelData&gt;. Assigning it replaces list only, and dict
	/// stays as built by the last OnAfterDeserialize.
	/// </summary>
	public List<ArmyLevelData> List { get {return list; }set {list = value;} }
	/// <summary>
	/// Maps Level to its row and is rebuilt on every deserialization. If two rows share a Level,
	/// Dictionary.Add throws ArgumentException partway through the rebuild.
	/// </summary>
	public Dictionary<int,ArmyLevelData> dict; 
	
	/// <summary>
	/// Empty because dict is derived from list, so nothing needs to be written back before saving.
	/// </summary>
	public void OnBeforeSerialize(){}
	public void OnAfterDeserialize()
	{
		// Sized to list.Count up front. A null list throws here, before any row is indexed.
		dict = new Dictionary<int,ArmyLevelData>(list.Count);
		foreach(var item in list)
		{
			dict.Add(item.Level,item);
		}
	}
}

/// <summary>
/// One army level row: up to three consumed resources as id/count pairs, a CD value, and the
/// soldier stats for that level.
/// </summary>
[Serializable]
public class ArmyLevelData
{
	public int Level;
	public int ConsumeResource1;
	public int ConsumeResourceCount1;
	public int ConsumeResource2;
	public int ConsumeResourceCount2;
	public int ConsumeResource3;
	public int ConsumeResourceCount3;
	public int CD;
	public int SoldierLimit;
	public int SoldierAttack;
	public int SoldierDefense;
	public int SoldierHP;
}




//============================
public class DailyJobDatas : ScriptableObject, ISerializationCallbackReceiver,IDatas<DailyJobData>
{
	public List<DailyJobData> list;
	public List<DailyJobData> List { get {return list; }set {list = value;} }
	public Dictionary<int,DailyJobData> dict; 
	
	public void OnBeforeSerialize(){}
	public void OnAfterDeserialize()
	{
		dict = new Dictionary<int,DailyJobData>(list.Count);
		foreach(var item in list)
		{
			// Arrange runs before the row is added, so any row reached through dict already has
			// its reward lists filled.
			item.Arrange();
			// Keyed by JobId. A duplicate JobId makes Dictionary.Add throw.
			dict.Add(item.JobId,item);
		}
	}
}

[Serializable]
public class DailyJobData
{
	public int JobId;
	public int JobType;
	public string JobContent;
	public int JobNum;
	/// <summary>
	/// Parallel lists filled by Arrange. Index i of RewardIdList, RewardTypeList and
	/// RewardCountList all describe the same reward.
	/// </summary>
	public List<int> RewardIdList = new List<int>();
	public List<int> RewardTypeList = new List<int>();
	public List<int> RewardCountList = new List<int>();
	public int Reward1Type;
	public int Reward1;
	public int Reward1Count;
	public int Reward2Type;
	public int Reward2;
	public int Reward2Count;
	public int Reward3Type;
	public int Reward3;
	public int Reward3Count;
	public int Reward4Type;
	public int Reward4;
	public int Reward4Count;
	public void Arrange()
	{
		// These lists are public and serialized, so they may arrive already filled. The guard
		// keeps a repeat call from appending the same rewards twice.
		if(RewardIdList.Count == 0)
		{
			// A slot whose reward id is 0 is skipped and later slots move up, so list positions
			// need not match slot numbers. For example, Reward1 = 0 and Reward2 = 501 give
			// RewardIdList [501], with Reward2Type and Reward2Count at index 0.
			if(Reward1 != 0)
			{
				RewardIdList.Add(Reward1);
				RewardTypeList.Add(Reward1Type);
				RewardCountList.Add(Reward1Count);
			}
			if(Reward2 != 0)
			{
				RewardIdList.Add(Reward2);
				RewardTypeList.Add(Reward2Type);
				RewardCountList.Add(Reward2Count);
			}
			if(Reward3 != 0)
			{
				RewardIdList.Add(Reward3);
				RewardTypeList.Add(Reward3Type);
				RewardCountList.Add(Reward3Count);
			}
			if(Reward4 != 0)
			{
				RewardIdList.Add(Reward4);
				RewardTypeList.Add(Reward4Type);
				RewardCountList.Add(Reward4Count);
			}
		}
	}
}




//============================
public class HeroLevelRewardDatas : ScriptableObject, ISerializationCallbackReceiver,IDatas<HeroLevelRewardData>
{
	public List<HeroLevelRewardData> list;
	public List<HeroLevelRewardData> List { get {return list; }set {list = value;} }
	public Dictionary<int,HeroLevelRewardData> dict; 
	
	public void OnBeforeSerialize(){}
	public void OnAfterDeserialize()
	{
		dict = new Dictionary<int,HeroLevelRewardData>(list.Count);
		foreach(var item in list)
		{
			item.Arrange();
			dict.Add(item.ID,item);
		}
	}
}

/// <summary>
/// Level reward row with four reward slots and a Hero string of hero ids. Arrange flattens both
/// into lists.
/// </summary>
[Serializable]
public class HeroLevelRewardData
{
	public int ID;
	public List<int> RewardIdList = new List<int>();
	public List<int> RewardTypeList = new List<int>();
	public List<int> RewardCountList = new List<int>();
	/// <summary>
	/// Filled by Arrange from Hero, in the order the ids appear in the string.
	/// </summary>
	public List<int> HeroIdList = new List<int>();
	public string Hero;
	public int Level;
	public int Reward1Type;
	public int Reward1;
	public int Reward1Count;
	public int Reward2Type;
	public int Reward2;
	public int Reward2Count;
	public int Reward3Type;
	public int Reward3;
	public int Reward3Count;
	public int Reward4Type;
	public int Reward4;
	public int Reward4Count;
	public void Arrange()
	{
		if(RewardIdList.Count == 0)
		{
			if(Reward1 != 0)
			{
				RewardIdList.Add(Reward1);
				RewardTypeList.Add(Reward1Type);
				RewardCountList.Add(Reward1Count);
			}
			if(Reward2 != 0)
			{
				RewardIdList.Add(Reward2);
				RewardTypeList.Add(Reward2Type);
				RewardCountList.Add(Reward2Count);
			}
			if(Reward3 != 0)
			{
				RewardIdList.Add(Reward3);
				RewardTypeList.Add(Reward3Type);
				RewardCountList.Add(Reward3Count);
			}
			if(Reward4 != 0)
			{
				RewardIdList.Add(Reward4);
				RewardTypeList.Add(Reward4Type);
				RewardCountList.Add(Reward4Count);
			}
			// Hero is split on every comma and empty pieces are kept, so each piece must parse as
			// an int. "3,7" gives HeroIdList [3, 7], while "" or "3,,7" makes Convert.ToInt32
			// throw FormatException. This runs under the same guard as the rewards.
			var spilts = Hero.Split(',');
			for (int i = 0; i < spilts.Length; i++)
			{
				HeroIdList.Add(Convert.ToInt32(spilts[i]));
			}
		}
	}
}




//============================
public class FBTaskDatas : ScriptableObject, ISerializationCallbackReceiver,IDatas<FBTaskData>
{
	public List<FBTaskData> list;
	public List<FBTaskData> List { get {return list; }set {list = value;} }
	public Dictionary<int,FBTaskData> dict; 
	
	public void OnBeforeSerialize(){}
	public void OnAfterDeserialize()
	{
		dict = new Dictionary<int,FBTaskData>(list.Count);
		foreach(var item in list)
		{
			item.Arrange();
			dict.Add(item.ID,item);
		}
	}
}

/// <summary>
/// Task row whose Kind, Condition and ConditionValue stay as loaded. Only the four reward slots are
/// reshaped by Arrange.
/// </summary>
[Serializable]
public class FBTaskData
{
	public int ID;
	public int Kind;
	public int Condition;
	public int ConditionValue;
	public List<int> RewardIdList = new List<int>();
	public List<int> RewardTypeList = new List<int>();
	public List<int> RewardCountList = new List<int>();
	public int Reward1Type;
	public int Reward1;
	public int Reward1Count;
	public int Reward2Type;
	public int Reward2;
	public int Reward2Count;
	public int Reward3Type;
	public int Reward3;
	public int Reward3Count;
	public int Reward4Type;
	public int Reward4;
	public int Reward4Count;
	public void Arrange()
	{
		// Same guard and slot-skipping rule as DailyJobData.Arrange: ids of 0 drop out, and the
		// three lists keep equal lengths.
		if(RewardIdList.Count == 0)
		{
			if(Reward1 != 0)
			{
				RewardIdList.Add(Reward1);
				RewardTypeList.Add(Reward1Type);
				RewardCountList.Add(Reward1Count);
			}
			if(Reward2 != 0)
			{
				RewardIdList.Add(Reward2);
				RewardTypeList.Add(Reward2Type);
				RewardCountList.Add(Reward2Count);
			}
			if(Reward3 != 0)
			{
				RewardIdList.Add(Reward3);
				RewardTypeList.Add(Reward3Type);
				RewardCountList.Add(Reward3Count);
			}
			if(Reward4 != 0)
			{
				RewardIdList.Add(Reward4);
				RewardTypeList.Add(Reward4Type);
				RewardCountList.Add(Reward4Count);
			}
		}
	}
}




//============================
public class TargetDatas : ScriptableObject, ISerializationCallbackReceiver,IDatas<TargetData>
{
	public List<TargetData> list;
	public List<TargetData> List { get {return list; }set {list = value;} }
	public Dictionary<int,TargetData> dict; 
	
	public void OnBeforeSerialize(){}
	public void OnAfterDeserialize()
	{
		dict = new Dictionary<int,TargetData>(list.Count);
		foreach(var item in list)
		{
			item.Arrange();
			dict.Add(item.ID,item);
		}
	}
}

[Serializable]
public class TargetData
{
	public int ID;
	public string Name;
	/// <summary>
	/// Holds Target1..Target3 in order, and TargetValueList holds the matching value at the same
	/// index.
	/// </summary>
	public List<int> TargetList = new List<int>();
	public List<int> TargetValueList = new List<int>();
	public int Target1;
	public int Target1Value;
	public int Target2;
	public int Target2Value;
	public int Target3;
	public int Target3Value;
	public int RewardGift;
	public void Arrange()
	{
		// This Arrange clears and rebuilds on every call and keeps zero targets, so each list
		// always ends with exactly three entries. For example, Target1 = 4, Target2 = 0, Target3 =
		// 0 gives TargetList [4, 0, 0].
		TargetList.Clear();
		TargetValueList.Clear();
		TargetList.Add(Target1);
		TargetList.Add(Target2);
		TargetList.Add(Target3);
		
		TargetValueList.Add(Target1Value);
		TargetValueList.Add(Target2Value);
		TargetValueList.Add(Target3Value);
	}
}




//============================
public class HotFixDatas : ScriptableObject, ISerializationCallbackReceiver,IDatas<HotFixData>
{
	public List<HotFixData> list;
	public List<HotFixData> List { get {return list; }set {list = value;} }
	public Dictionary<int,HotFixData> dict; 
	
	public void OnBeforeSerialize(){}
	public void OnAfterDeserialize()
	{
		dict = new Dictionary<int,HotFixData>(list.Count);
		foreach(var item in list)
		{
			// Indexed by ID with no Arrange step, so every field, including p1..p10, stays as the
			// raw string from the table.
			dict.Add(item.ID,item);
		}
	}
}

[Serializable]
public class HotFixData
{
	public int ID;
	public string Version;
	public string Channel;
	public string Platform;
	public string FixCMD;
	public string ExcuteTime;
	public bool Oneshot;
	public string Delay;
	public string p1;
	public string p2;
	public string p3;
	public string p4;
	public string p5;
	public string p6;
	public string p7;
	public string p8;
	public string p9;
	public string p10;
}




//============================
public class SoulResolveDatas : ScriptableObject, ISerializationCallbackReceiver,IDatas<SoulResolveData>
{
	public List<SoulResolveData> list;
	public List<SoulResolveData> List { get {return list; }set {list = value;} }
	public Dictionary<int,SoulResolveData> dict; 
	
	public void OnBeforeSerialize(){}
	public void OnAfterDeserialize()
	{
		dict = new Dictionary<int,SoulResolveData>(list.Count);
		foreach(var item in list)
		{
			// Keyed by Quality rather than ID, so each Quality may appear only once.
			dict.Add(item.Quality,item);
		}
	}
}

[Serializable]
public class SoulResolveData
{
	public int ID;
	public int Quality;
	public int ResolveNum;
}




//============================
public class NPCCityHeroSetDatas : ScriptableObject, ISerializationCallbackReceiver,IDatas<NPCCityHeroSetData>
{
	public List<NPCCityHeroSetData> list;
	public List<NPCCityHeroSetData> List { get {return list; }set {list = value;} }
	public Dictionary<int,NPCCityHeroSetData> dict; 
	
	public void OnBeforeSerialize(){}
	public void OnAfterDeserialize()
	{
		dict = new Dictionary<int,NPCCityHeroSetData>(list.Count);
		foreach(var item in list)
		{
			dict.Add(item.HeroSetID,item);
		}
	}
}

[Serializable]
public class NPCCityHeroSetData
{
	/// <summary>
	/// Five hero slots, where HeroIDn pairs with Leveln for the same n.
	/// </summary>
	public int HeroSetID;
	public int HeroID1;
	public int Level1;
	public int HeroID2;
	public int Level2;
	public int HeroID3;
	public int Level3;
	public int HeroID4;
	public int Level4;
	public int HeroID5;
	public int Level5;
}




//============================
public class NPCCitySoldierSetDatas : ScriptableObject, ISerializationCallbackReceiver,IDatas<NPCCitySoldierSetData>
{
	public List<NPCCitySoldierSetData> list;
	public List<NPCCitySoldierSetData> List { get {return list; }set {list = value;} }
	public Dictionary<int,NPCCitySoldierSetData> dict; 
	
	public void OnBeforeSerialize(){}
	public void OnAfterDeserialize()
	{
		dict = new Dictionary<int,NPCCitySoldierSetData>(list.Count);
		foreach(var item in list)
		{
			dict.Add(item.ArmySetID,item);
		}
	}
}

[Serializable]
public class NPCCitySoldierSetData
{
	public int ArmySetID;
	public int SoldierID;
	public int Num;
	public int Level;
}




//============================
public class NPCCityArmyDatas : ScriptableObject, ISerializationCallbackReceiver,IDatas<NPCCityArmyData>
{
	public List<NPCCityArmyData> list;
	public List<NPCCityArmyData> List { get {return list; }set {list = value;} }
	public Dictionary<int,NPCCityArmyData> dict; 
	
	public void OnBeforeSerialize(){}
	public void OnAfterDeserialize()
	{
		dict = new Dictionary<int,NPCCityArmyData>(list.Count);
		foreach(var item in list)
		{
			// Keyed by CityID. A repeated CityID throws from Dictionary.Add.
			dict.Add(item.CityID,item);
		}
	}
}

[Serializable]
public class NPCCityArmyData
{
	public int CityID;
	public string Name;
	public int CityLevel;
	public int GateIndex;
	/// <summary>
	/// Five numbered pairs. ArmySetIDn and HeroSetIDn share names with the key fields of
	/// NPCCitySoldierSetData and NPCCityHeroSetData.
	/// </summary>
	public int ArmySetID1;
	public int HeroSetID1;
	public int ArmySetID2;
	public int HeroSetID2;
	public int ArmySetID3;
	public int HeroSetID3;
	public int ArmySetID4;
	public int HeroSetID4;
	public int ArmySetID5;
	public int HeroSetID5;
}




//============================
public class PropDatas : ScriptableObject, ISerializationCallbackReceiver,IDatas<PropData>
{
	public List<PropData> list;
	public List<PropData> List { get {return list; }set {list = value;} }
	public Dictionary<int,PropData> dict; 
	
	public void OnBeforeSerialize(){}
	public void OnAfterDeserialize()
	{
		dict = new Dictionary<int,PropData>(list.Count);
		foreach(var item in list)
		{
			item.Arrange();
			dict.Add(item.ID,item);
		}
	}
}

[Serializable]
public class PropData
{
	public int ID;
	public IntRange PickupNumRange;
	public int Effect;
	public int Value;
	public int Quality;
	public int CityLevel;
	public string PickupNum;
	public int PickupWeight;
	public string Image;
	public void Arrange()
	{
		// Overwrites PickupNumRange on every load with IntRange.Parse of PickupNum, so any value
		// deserialized into PickupNumRange is replaced by one derived from the string.
		PickupNumRange = IntRange.Parse(PickupNum);
	}
}




//============================
public class FamilyMarketDatas : ScriptableObject, ISerializationCallbackReceiver,IDatas<FamilyMarketData>
{
	public List<FamilyMarketData> list;
	public List<FamilyMarketData> List { get {return list; }set {list = value;} }
	public Dictionary<int,FamilyMarketData> dict; 
	
	public void OnBeforeSerialize(){}
	public void OnAfterDeserialize()
	{
		dict = new Dictionary<int,FamilyMarketData>(list.Count);
		foreach(var item in list)
		{
			item.Arrange();
			dict.Add(item.ID,item);
		}
	}
}

[Serializable]
public class FamilyMarketData
{
	public int Type;
	public int ID;
	public int Price;
	public int Num;
	public int Weight;
	/// <summary>
	/// Has no body, so the container's call leaves the row exactly as deserialized.
	/// </summary>
	public void Arrange()
	{
	}
}




//============================
public class AttackCityRewardDatas : ScriptableObject, ISerializationCallbackReceiver,IDatas<AttackCityRewardData>
{
	public List<AttackCityRewardData> list;
	public List<AttackCityRewardData> List { get {return list; }set {list = value;} }
	public Dictionary<int,AttackCityRewardData> dict; 
	
	public void OnBeforeSerialize(){}
	public void OnAfterDeserialize()
	{
		// Sorts list in place by RankFrom before indexing, so code that walks list sees rows in
		// ascending RankFrom while dict still looks up by ID. List.Sort is not stable, so rows
		// with equal RankFrom may change order.
		list.Sort(SortByFrom);
		dict = new Dictionary<int,AttackCityRewardData>(list.Count);
		foreach(var item in list)
		{
			dict.Add(item.ID,item);
		}
	}
	private int SortByFrom(AttackCityRewardData a,AttackCityRewardData b)
	{
		// Negative when a has the lower RankFrom. For example, 1 against 11 gives -10, which puts
		// the row starting at 1 first.
		return a.RankFrom - b.RankFrom;
	}
}

[Serializable]
public class AttackCityRewardData
{
	public int ID;
	public int RankingType;
	public int RankFrom;
	public int RankTo;
	public int Reward1Type;
	public int Reward1ID;
	public int Reward1Count;
	public int Reward2Type;
	public int Reward2ID;
	public int Reward2Count;
	public int Reward3Type;
	public int Reward3ID;
	public int Reward3Count;
}




//============================
public class SecretShopDatas : ScriptableObject, ISerializationCallbackReceiver,IDatas<SecretShopData>
{
	public List<SecretShopData> list;
	public List<SecretShopData> List { get {return list; }set {list = value;} }
	public Dictionary<int,SecretShopData> dict; 
	
	public void OnBeforeSerialize(){}
	public void OnAfterDeserialize()
	{
		dict = new Dictionary<int,SecretShopData>(list.Count);
		foreach(var item in list)
		{
			item.Arrange();
			dict.Add(item.ID,item);
		}
	}
}

[Serializable]
public class SecretShopData
{
	public int ID;
	public int Type;
	public int Goods;
	public int num;
	public int price;
	public int Level;
	public void Arrange()
	{
	}
}




//============================
public class SoldierSkillDatas : ScriptableObject, ISerializationCallbackReceiver,IDatas<SoldierSkillData>
{
	public List<SoldierSkillData> list;
	public List<SoldierSkillData> List { get {return list; }set {list = value;} }
	public Dictionary<int,SoldierSkillData> dict; 
	
	public void OnBeforeSerialize(){}
	public void OnAfterDeserialize()
	{
		dict = new Dictionary<int,SoldierSkillData>(list.Count);
		foreach(var item in list)
		{
			// The row enters dict before its restriction arrays are filled from the strings below.
			dict.Add(item.ID,item);
			// Empty pieces are removed, so "101,,102," gives [101, 102] and "" gives an empty
			// array. A non-numeric piece makes Convert.ToInt32 throw FormatException.
			var soldierRestrictionArray = item.SoldierRestriction.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			item.SoldierRestrictionArray = new int[soldierRestrictionArray.Length];
			int index = 0;
			foreach(var s in soldierRestrictionArray)
			{
				item.SoldierRestrictionArray[index] = Convert.ToInt32(s);
				index++;
			}
			
			// Parses BuildingRestriction the same way, reusing index after it is reset to 0.
			var BuildingRestrictionArray = item.BuildingRestriction.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			item.BuildingRestrictionArray = new int[BuildingRestrictionArray.Length];
			index = 0;
			foreach(var s in BuildingRestrictionArray)
			{
				item.BuildingRestrictionArray[index] = Convert.ToInt32(s);
				index++;
			}
		}
	}
}

[Serializable]
public class SoldierSkillData
{
	public int ID;
	public string BuildingRestriction;
	public string SoldierRestriction;
	/// <summary>
	/// Both arrays are filled at load by SoldierSkillDatas.OnAfterDeserialize from the two
	/// comma-separated strings above.
	/// </summary>
	public int[] BuildingRestrictionArray;
	public int[] SoldierRestrictionArray;
	public int Opportunity;
	public int Condition;
	public float SuccessRate;
	public int TargetRange1;
	public int Effect1;
	public int EffectValueDefine1;
	public float EffectValue1;
	public int TargetRange2;
	public int Effect2;
	public int EffectValueDefine2;
	public float EffectValue2;
	public int VFXId;
}




//============================
public class TraderDatas : ScriptableObject, ISerializationCallbackReceiver,IDatas<TraderData>
{
	public List<TraderData> list;
	public List<TraderData> List { get {return list; }set {list = value;} }
	public Dictionary<int,TraderData> dict; 
	
	public void OnBeforeSerialize(){}
	public void OnAfterDeserialize()
	{
		dict = new Dictionary<int,TraderData>(list.Count);
		foreach(var item in list)
		{
			item.Arrange();
			dict.Add(item.ID,item);
		}
	}
}

[Serializable]
public class TraderData
{
	public int ID;
	public int Type;
	public int Goods;
	public int num;
	public int price;
	public int Level;
	public void Arrange()
	{
	}
}




//============================
public class TeamRewardDatas : ScriptableObject, ISerializationCallbackReceiver,IDatas<TeamRewardData>
{
	public List<TeamRewardData> list;
	public List<TeamRewardData> List { get {return list; }set {list = value;} }
	public Dictionary<int,TeamRewardData> dict; 
	
	public void OnBeforeSerialize(){}
	public void OnAfterDeserialize()
	{
		// The sort uses Min as it was deserialized, because Arrange recomputes Min from Score only
		// in the loop that follows.
		list.Sort(SortByMin);
		dict = new Dictionary<int,TeamRewardData>(list.Count);
		foreach(var item in list)
		{
			item.Arrange();
			// Keyed by the Min parsed from Score, so two rows whose Score starts with the same
			// number make Dictionary.Add throw.
			dict.Add(item.Min,item);
		}
	}
	private int SortByMin(TeamRewardData a,TeamRewardData b)
	{
		return a.Min - b.Min;
	}
}

[Serializable]
public class TeamRewardData
{
	public string Score;
	public int Loot;
	public int RewardNum;
	/// <summary>
	/// Marked NonSerialized, so Max is never stored in the asset and only has a value after
	/// Arrange.
	/// </summary>
	[NonSerialized] public int Max;
	public int Min;
	public void Arrange()
	{
		// Score needs at least two comma-separated numbers, lower bound first. "0,100" gives Min 0
		// and Max 100, while a single number throws IndexOutOfRangeException at [1].
		Min = Convert.ToInt32(Score.Split(',')[0]);
		Max = Convert.ToInt32(Score.Split(',')[1]);
	}
}




//============================
public class VipDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<VipData>
{
	public List<VipData> list;
	public List<VipData> List { get {return list; }set {list = value;} }
	public Dictionary<int, VipData> dict;
	
	public void OnBeforeSerialize() { }
	public void OnAfterDeserialize()
	{
		dict = new Dictionary<int, VipData>(list.Count);
		foreach (var item in list)
		{
			// Keyed by the VIP level, not by ID, so each VIP value must be unique.
			dict.Add(item.VIP, item);
		}
	}
}

[Serializable]
public class VipData
{
	public int ID;
	public int VIP;
	public int VIPExp;
	public int GiftID;
	public int ApBuyPlus;
	public int ShopRefreshPlus;
	public int ArenaPlus;
	public int ApPlus;
	public float ArenaBuff;
	public int ProtectHourPlus;
	public int PeoplePlus;
	public int SubPlus;
	public int ArenaReset;
	public int SubTaxStorePlus;
	public int SubTaxSpeedPlus;
	public float InvadeBuff;
	public float ArmyMaxPercent;
}




//============================
public class ActivityIndexDatas : ScriptableObject, ISerializationCallbackReceiver,IDatas<ActivityIndexData>
{
	public List<ActivityIndexData> list;
	public List<ActivityIndexData> List { get {return list; }set {list = value;} }
	public Dictionary<int,ActivityIndexData> dict; 
	
	public void OnBeforeSerialize(){}
	public void OnAfterDeserialize()
	{
		dict = new Dictionary<int,ActivityIndexData>(list.Count);
		foreach(var item in list)
		{
			item.Arrange();
			dict.Add(item.ID,item);
		}
	}
}

[Serializable]
public class ActivityIndexData
{
	public int ID;
	public string Name;
	public int Status;
	/// <summary>
	/// Empty, like FamilyMarketData.Arrange, so the row keeps its loaded Name and Status.
	/// </summary>
	public void Arrange()
	{
	}
}




//============================
public class PvpScoreRewardDatas : ScriptableObject, ISerializationCallbackReceiver,IDatas<PvpScoreRewardData>
{
	/// <summary>
	/// Rows for the PVP score reward table, all stored in list.
	/// </summary>
	public List<PvpScoreRewardData> list;
	public List<PvpScoreRewardData> List { get {return list; }set {list = value;} }
	public Dictionary<int,PvpScoreRewardData> dict; 
	
	public void OnBeforeSerialize(){}
	public void OnAfterDeserialize()
	{
		dict = new Dictionary<int,PvpScoreRewardData>(list.Count);
		foreach(var item in list)
		{
			item.Arrange();
			// Keyed by PvpScore after each row's Arrange has run, so every PvpScore must be
			// unique.
			dict.Add(item.PvpScore,item);
		}
	}
}
}
