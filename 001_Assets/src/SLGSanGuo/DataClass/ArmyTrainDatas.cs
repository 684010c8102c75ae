/*
 * Loads per-level army training rows into a Unity asset and, once Unity has deserialized it,
 * rebuilds a level-keyed dictionary over the same row objects. Each row first folds its three flat
 * resource cost slots into ConsumeResourceList, so rows found through dict already carry the
 * arranged list.
 */
using System.Collections.Generic;
using UnityEngine;
using CsvParser;
using GOLib.ExtendType;

namespace SLGSanGuo.DataClass
{
	public class ArmyTrainDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<ArmyTrainData>
	{
		public List<ArmyTrainData> list;
		[SerializeField]
		public List<ArmyTrainData> List { set { list = value; } get { return list; } }
		public Dictionary<int,ArmyTrainData> dict;

		public void OnBeforeSerialize()
		{
		}

		public void OnAfterDeserialize()
		{
			// Unity does not serialize Dictionary, so dict is rebuilt from list after every load;
			// Add throws if two rows share a Level.
			dict = new Dictionary<int, ArmyTrainData>(list.Count);
			foreach (var item in list)
			{
				item.Arrange();
				dict.Add(item.Level, item);
			}
		}
	}

	[System.Serializable]
	public class ArmyTrainData
	{
		public int Level;

		public List<Pair<int, int>> ConsumeResourceList = new List<Pair<int, int>>(3);

		public int ConsumeResource1;
		public int ConsumeResourceCount1;
		public int ConsumeResource2;
		public int ConsumeResourceCount2;
		public int ConsumeResource3;
		public int ConsumeResourceCount3;


		public int CD;
		public int AttackPlus;
		public int DefensePlus;
		public int HPPlus;

		public void Arrange()
		{
			// Fills only while empty, so repeated calls add nothing; a slot with resource id 0 is
			// skipped, e.g. ids 0, 5, 9 give two pairs, (5, count2) then (9, count3).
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
