/*
 * Holds building definition rows in a Unity asset and, after deserialization, indexes them by ID
 * in dict; rows need no arranging, so list entries are stored as they are.
 */
using System.Collections.Generic;
using UnityEngine;
using CsvParser;
using GOLib.ExtendType;

namespace SLGSanGuo.DataClass
{
	public class BuildingDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<BuildingData>
	{
		public List<BuildingData> list;
		[SerializeField]
		public List<BuildingData> List { set { list = value; } get { return list; } }
		public Dictionary<int,BuildingData> dict;

		public void OnBeforeSerialize()
		{
		}

		public void OnAfterDeserialize()
		{
			dict = new Dictionary<int, BuildingData>(list.Count);
			foreach (var item in list)
			{
				// Two rows with the same ID make Add throw.
				dict.Add(item.ID, item);
			}
		}
	}

	[System.Serializable]
	public class BuildingData
	{
		public int ID;

		public int UnlockType;
		public int Type;
		public int CanDispatchHero;

		public string Image;
	}
}
