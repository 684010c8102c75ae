/*
 * Holds per-level hero upgrade rows, each with a single resource cost, and after Unity
 * deserialization indexes them by Level in dict; with only one cost slot, rows need no arranging.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CsvParser;
using GOLib.ExtendType;

namespace SLGSanGuo.DataClass
{
	public class HeroUpgradeDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<HeroUpgradeData>
	{
		public List<HeroUpgradeData> list;
		[SerializeField]
		public List<HeroUpgradeData> List { set { list = value; } get { return list; } }
		public Dictionary<int,HeroUpgradeData> dict;

		public void OnBeforeSerialize()
		{
		}

		public void OnAfterDeserialize()
		{
			dict = new Dictionary<int, HeroUpgradeData>(list.Count);
			foreach (var item in list)
			{
				// Duplicate Levels make Add throw.
				dict.Add(item.Level, item);
			}
		}
	}

	[System.Serializable]
	public class HeroUpgradeData
	{
		public int Level;
		public int ConsumeResource;
		public int ConsumeResourceCount;
	}
}
