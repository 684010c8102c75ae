/*
 * After Unity deserializes the asset, each HeroData row has Arrange called on it and is then
 * stored in dict under its ID, with dict rebuilt on every load.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using CsvParser;
using GOLib.ExtendType;

namespace SLGSanGuo.DataClass
{
	public class HeroDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<HeroData>
	{
		public List<HeroData> list;
		[SerializeField]
		public List<HeroData> List { set { list = value; } get { return list; } }
		public Dictionary<int,HeroData> dict;

		public void OnBeforeSerialize()
		{
		}

		public void OnAfterDeserialize()
		{
			dict = new Dictionary<int, HeroData>(list.Count);
			foreach (var item in list)
			{
				item.Arrange();
				// A repeated ID makes Add throw.
				dict.Add(item.ID, item);
			}
		}
	}
}
