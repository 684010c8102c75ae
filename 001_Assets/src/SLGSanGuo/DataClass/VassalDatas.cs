/*
 * Holds per-level vassal rows with up to three produced resources and a cap. After Unity
 * deserialization each row arranges its slots into ResourceList and ResourceIdToCount and is
 * indexed by Level in dict.
 */
using System.Collections.Generic;
using UnityEngine;
using CsvParser;
using GOLib.ExtendType;

namespace SLGSanGuo.DataClass
{
	public class VassalDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<VassalData>
	{
		public List<VassalData> list;
		[SerializeField]
		public List<VassalData> List { set { list = value; } get { return list; } }
		public Dictionary<int,VassalData> dict;

		public void OnBeforeSerialize()
		{
		}

		public void OnAfterDeserialize()
		{
			dict = new Dictionary<int, VassalData>(list.Count);
			foreach (var item in list)
			{
				item.Arrange();
				dict.Add(item.Level, item);
			}
		}
	}

	[System.Serializable]
	public class VassalData
	{
		public int Level;
		public string Name;
		public int Resource1;
		public int Resource1Count;
		public int Resource2;
		public int Resource2Count;
		public int Resource3;
		public int Resource3Count;
		public int MaxResource;


		public List<Pair<int,int>> ResourceList = new List<Pair<int, int>>();
		/// <summary>
		/// Built from ResourceList in Arrange, mapping each pair's d1 to its d2 for direct lookup.
		/// </summary>
		public Dictionary<int, int> ResourceIdToCount = new Dictionary<int, int>();

		public void Arrange()
		{
			if (ResourceList.Count == 0)
			{
				if (Resource1 != 0)
				{
					ResourceList.Add(new Pair<int, int>(Resource1,Resource1Count));
				}
				if (Resource2 != 0)
				{
					ResourceList.Add(new Pair<int, int>(Resource2, Resource2Count));
				}
				if (Resource3 != 0)
				{
					ResourceList.Add(new Pair<int, int>(Resource3, Resource3Count));
				}
				// The map is filled only inside the empty-list guard; two slots with the same
				// nonzero resource id make Add throw.
				for (int i = 0; i < ResourceList.Count; i++)
				{
					ResourceIdToCount.Add(ResourceList[i].d1, ResourceList[i].d2);
				}
			}
		}
	}
}
