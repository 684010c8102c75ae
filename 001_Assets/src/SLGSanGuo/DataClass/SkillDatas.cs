/*
 * Holds skill rows in a Unity asset. After deserialization each row is indexed by ID, and its
 * comma-separated SoldierRestriction and BuildingRestriction strings are parsed into int arrays,
 * which are rebuilt on every load because no guard checks them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CsvParser;
using GOLib.ExtendType;

namespace SLGSanGuo.DataClass
{
	public class SkillDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<SkillData>
	{
		public List<SkillData> list;
		[SerializeField]
		public List<SkillData> List { set { list = value; } get { return list; } }
		public Dictionary<int,SkillData> dict;

		public void OnBeforeSerialize()
		{
		}

		public void OnAfterDeserialize()
		{
			dict = new Dictionary<int, SkillData>(list.Count);
			foreach (var item in list)
			{
				// The row enters dict before its strings are parsed, so a parse failure leaves it
				// indexed with arrays not fully filled; a duplicate ID throws here first.
				dict.Add(item.ID, item);
				// Blank items are dropped, so "1,,2" gives {1, 2} and an empty string gives an
				// empty array; a non-numeric item makes Convert.ToInt32 throw FormatException.
				string[] SoldierRestrictionStrArray = item.SoldierRestriction.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				item.SoldierRestrictionArray = new int[SoldierRestrictionStrArray.Length];
				int index = 0;
				foreach (var SoldierRestriction in SoldierRestrictionStrArray)
				{
					item.SoldierRestrictionArray[index] = Convert.ToInt32(SoldierRestriction);
					index++;
				}

				string[] BuildingRestrictionStrArray = item.BuildingRestriction.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				item.BuildingRestrictionArray = new int[BuildingRestrictionStrArray.Length];
				index = 0;
				foreach (var BuildingRestriction in BuildingRestrictionStrArray)
				{
					item.BuildingRestrictionArray[index] = Convert.ToInt32(BuildingRestriction);
					index++;
				}
			}
		}
	}

	[System.Serializable]
	public class SkillData
	{
		public int ID;
		public string BuildingRestriction;
		public string SoldierRestriction;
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

		public int[] BuildingRestrictionArray;
		public int[] SoldierRestrictionArray;
		public int VFXId;
		public int Type;
	}
}
