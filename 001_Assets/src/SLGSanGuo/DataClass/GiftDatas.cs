/*
 * Holds gift rows in a Unity asset; after deserialization each gift folds its five reward slots
 * into RewardList and is then indexed by ID. Each RewardList entry pairs a reward type with an
 * inner pair of reward id and amount.
 */
using System.Collections.Generic;
using UnityEngine;
using CsvParser;
using GOLib.ExtendType;

namespace SLGSanGuo.DataClass
{
	public class GiftDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<GiftData>
	{
		public List<GiftData> list;
		[SerializeField]
		public List<GiftData> List { set { list = value; } get { return list; } }
		public Dictionary<int,GiftData> dict;

		public void OnBeforeSerialize()
		{
		}

		public void OnAfterDeserialize()
		{
			// A duplicate ID makes Add throw; dict is rebuilt on each load.
			dict = new Dictionary<int, GiftData>(list.Count);
			foreach (var item in list)
			{
				item.Arrange();
				dict.Add(item.ID, item);
			}
		}
	}

	[System.Serializable]
	public class GiftData
	{
		public int ID;
		public string Name;
		public int Reward1Type;
		public int Reward1ID;
		public int Reward1Num;
		public int Reward2Type;
		public int Reward2ID;
		public int Reward2Num;
		public int Reward3Type;
		public int Reward3ID;
		public int Reward3Num;
		public int Reward4Type;
		public int Reward4ID;
		public int Reward4Num;
		public int Reward5Type;
		public int Reward5ID;
		public int Reward5Num;

		/// <summary>
		/// Outer pair holds the type; inner pair holds id then number, in slot order.
		/// </summary>
		public List<Pair<int,Pair<int,int>>> RewardList = new List<Pair<int, Pair<int, int>>>();

		public void Arrange()
		{
			// Unlike the other reward tables here, a slot is kept when its type is nonzero, so a
			// slot with a type set and id 0 still appears. Filled only while empty.
			if (RewardList.Count == 0)
			{
				if (Reward1Type != 0)
				{
					RewardList.Add(new Pair<int, Pair<int, int>>(Reward1Type, new Pair<int, int>(Reward1ID , Reward1Num)));
				}
				if (Reward2Type != 0)
				{
					RewardList.Add(new Pair<int, Pair<int, int>>(Reward2Type, new Pair<int, int>(Reward2ID, Reward2Num)));
				}
				if (Reward3Type != 0)
				{
					RewardList.Add(new Pair<int, Pair<int, int>>(Reward3Type, new Pair<int, int>(Reward3ID, Reward3Num)));
				}
				if (Reward4Type != 0)
				{
					RewardList.Add(new Pair<int, Pair<int, int>>(Reward4Type, new Pair<int, int>(Reward4ID, Reward4Num)));
				}
				if (Reward5Type != 0)
				{
					RewardList.Add(new Pair<int, Pair<int, int>>(Reward5Type, new Pair<int, int>(Reward5ID, Reward5Num)));
				}
			}
		}
	}


}
