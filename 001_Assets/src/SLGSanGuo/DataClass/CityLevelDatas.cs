/*
 * Loads city level rows and, after Unity deserialization, arranges each one and indexes it by
 * Level. Arranging turns three building requirement slots into NeedBuildingList and parses the
 * comma-separated UnlockResource, UnlockSoldier and UnlockBuilding strings into int arrays, which
 * callers can read instead of the raw text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CsvParser;
using GOLib.ExtendType;

namespace SLGSanGuo.DataClass
{
	public class CityLevelDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<CityLevelData>
	{
		public List<CityLevelData> list;
		[SerializeField]
		public List<CityLevelData> List { set { list = value; } get { return list; } }
		public Dictionary<int,CityLevelData> dict;

		public void OnBeforeSerialize()
		{
		}

		public void OnAfterDeserialize()
		{
			// A repeated Level makes Add throw; dict is rebuilt from list after every load.
			dict = new Dictionary<int, CityLevelData>(list.Count);
			foreach (var item in list)
			{
				item.Arrange();
				dict.Add(item.Level, item);
			}
		}
	}

	[System.Serializable]
	public class CityLevelData
	{
		public int Level;
		public int Class;
		public int NeedBuilding1;
		public int NeedBuildingLevel1;
		public int NeedBuilding2;
		public int NeedBuildingLevel2;
		public int NeedBuilding3;
		public int NeedBuildingLevel3;
		public string UnlockResource;
		public string UnlockSoldier;
		public string UnlockBuilding;
		public int SubcityLimit;
		public int DeployLimit;
		public int SoldierLimit;

		/// <summary>
		/// Filled by Arrange from the matching comma-separated string fields.
		/// </summary>
		public int[] UnlockResourceArray;
		public int[] UnlockSoldierArray;
		public int[] UnlockBuildingArray;

		public List<Pair<int, int>> NeedBuildingList = new List<Pair<int, int>>(3);

		public void Arrange()
		{
			// The string parsing below sits inside this guard too, so it runs only while
			// NeedBuildingList is empty.
			if (NeedBuildingList.Count == 0)
			{
				if (NeedBuilding1 != 0)
				{
					NeedBuildingList.Add(new Pair<int, int>(NeedBuilding1, NeedBuildingLevel1));
				}
				if (NeedBuilding2 != 0)
				{
					NeedBuildingList.Add(new Pair<int, int>(NeedBuilding2, NeedBuildingLevel2));
				}
				if (NeedBuilding3 != 0)
				{
					NeedBuildingList.Add(new Pair<int, int>(NeedBuilding3, NeedBuildingLevel3));
				}

				// RemoveEmptyEntries drops blank items, so "3,,7" yields {3, 7} and an empty
				// string yields a zero-length array; Convert.ToInt32 throws FormatException on a
				// non-numeric item.
				string[] UnlockResourceStrArray = UnlockResource.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				UnlockResourceArray = new int[UnlockResourceStrArray.Length];
				int index = 0;
				foreach (var resource in UnlockResourceStrArray)
				{
					UnlockResourceArray[index] = Convert.ToInt32(resource);
					index++;
				}

				// Same parsing as above, for the soldier list.
				string[] UnlockSoldierStrArray = UnlockSoldier.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				UnlockSoldierArray = new int[UnlockSoldierStrArray.Length];
				index = 0;
				foreach (var soldier in UnlockSoldierStrArray)
				{
					UnlockSoldierArray[index] = Convert.ToInt32(soldier);
					index++;
				}

				// Same parsing again, for the building list.
				string[] UnlockBuildingStrArray = UnlockBuilding.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				UnlockBuildingArray = new int[UnlockBuildingStrArray.Length];
				index = 0;
				foreach (var building in UnlockBuildingStrArray)
				{
					UnlockBuildingArray[index] = Convert.ToInt32(building);
					index++;
				}
			}
		}
	}
}
