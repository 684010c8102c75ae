/*
 * Holds NPC city rows with state, type, ownership, map coordinates and specialties, and after
 * Unity deserialization indexes them by ID in dict without further processing.
 */
using System.Collections.Generic;
using UnityEngine;
using CsvParser;
using GOLib.ExtendType;

namespace SLGSanGuo.DataClass
{
	public class NPCCityDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<NPCCityData>
	{
		public List<NPCCityData> list;
		[SerializeField]
		public List<NPCCityData> List { set { list = value; } get { return list; } }
		public Dictionary<int,NPCCityData> dict;

		public void OnBeforeSerialize()
		{
		}

		public void OnAfterDeserialize()
		{
			// Rebuilt on every load because dict is not serialized; a repeated ID makes Add throw.
			dict = new Dictionary<int, NPCCityData>(list.Count);
			foreach (var item in list)
			{
				dict.Add(item.ID, item);
			}
		}
	}

	[System.Serializable]
	public class NPCCityData
	{
		public int ID;
		public int State;
		public int CityType;
		public int Belong;
		public int Location;
		public int Xaxis;
		public int Yaxis;
		public int Satrap;
		public int SpecialProduct;
		public int SpecialSoldier;
	}
}
