/*
 * Holds per-level building rows, each naming a required building, up to three resource costs and
 * output values. After Unity deserializes the asset, every row is arranged and then indexed by
 * Level, so dict holds the same objects with ConsumeResourceList already filled.
 */
using System.Collections.Generic;
using UnityEngine;
using CsvParser;
using GOLib.ExtendType;

namespace SLGSanGuo.DataClass
{
	public class BuildingLevelDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<BuildingLevelData>
	{
		public List<BuildingLevelData> list;
		[SerializeField]
		public List<BuildingLevelData> List { set { list = value; } get { return list; } }
		public Dictionary<int,BuildingLevelData> dict;

		public void OnBeforeSerialize()
		{
		}

		public void OnAfterDeserialize()
		{
			// Rebuilt on each load because dict itself is not serialized; a repeated Level makes
			// Add throw.
			dict = new Dictionary<int, BuildingLevelData>(list.Count);
			foreach (var item in list)
			{
				item.Arrange();
				dict.Add(item.Level, item);
			}
		}
	}

	[System.Serializable]
	public class BuildingLevelData
	{
		public int Level;
		public int NeedBuilding;
		public int NeedBuildingLevel;

		public List<Pair<int, int>> ConsumeResourceList = new List<Pair<int, int>>(3);

		public int ConsumeResource1;
		public int ConsumeResourceCount1;
		public int ConsumeResource2;
		public int ConsumeResourceCount2;
		public int ConsumeResource3;
		public int ConsumeResourceCount3;
		public int CD;
		public int WorkerLimit;
		public int ProduceSpeed;
		public int Worker;
		public int Effect;
		public float EffectValue;

		public void Arrange()
		{
			// The empty check keeps a second call from duplicating pairs; zero resource ids are
			// dropped and the remaining slots keep their 1-2-3 order.
			if (ConsumeResourceList.Count == 0)
			{
				if (ConsumeResource1 != 0)
				{
					ConsumeResourceList.Add(new Pair<int, int>(ConsumeResource1, ConsumeResourceCount1));
				}
				if (ConsumeResource2 != 0)
				{
					ConsumeResourceList.Add(new Pair<int, int>(ConsumeResource2, ConsumeResourceCount2));
				}
				if (ConsumeResource3 != 0)
				{
					ConsumeResourceList.Add(new Pair<int, int>(ConsumeResource3, ConsumeResourceCount3));
				}
			}
		}

	}
}
