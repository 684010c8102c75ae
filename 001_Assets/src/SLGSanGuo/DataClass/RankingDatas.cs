/*
 * Holds ranking reward rows and, after Unity deserialization, indexes them by ID in dict. Rows are
 * not arranged, so their three reward slots stay as flat fields, including any with type 0.
 */
using System.Collections.Generic;
using UnityEngine;
using CsvParser;
using GOLib.ExtendType;

namespace SLGSanGuo.DataClass
{
	public class RankingDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<RankingData>
	{
		public List<RankingData> list;
		[SerializeField]
		public List<RankingData> List { set { list = value; } get { return list; } }
		public Dictionary<int,RankingData> dict;

		public void OnBeforeSerialize()
		{
		}

		public void OnAfterDeserialize()
		{
			dict = new Dictionary<int, RankingData>(list.Count);
			foreach (var item in list)
			{
				// A duplicate ID makes Add throw.
				dict.Add(item.ID, item);
			}
		}
	}

	[System.Serializable]
	public class RankingData
	{
		public int ID;
		public int RankingType;
		/// <summary>
		/// Used as stored in the asset; no parsing happens here.
		/// </summary>
		public int[] Ranking;
		public int Reward1Type;
		public int Reward1ID;
		public int Reward1Num;
		public int Reward2Type;
		public int Reward2ID;
		public int Reward2Num;
		public int Reward3Type;
		public int Reward3ID;
		public int Reward3Num;
	}
}
