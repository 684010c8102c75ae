/*
 * Loads family level rows and, after Unity deserializes them, indexes each one by its FamilyLevel
 * value in dict.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace SLGSanGuo.DataClass
{
    public class FamilyLevelDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<FamilyLevelData>
    {
        public List<FamilyLevelData> list;
        public Dictionary<int, FamilyLevelData> dict;

        public List<FamilyLevelData> List
        {
            get { return list; }
            set { list = value; }
        }

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            // The key is FamilyLevel rather than an ID column, so each level may appear only once;
            // a repeat makes Add throw ArgumentException.
            dict = new Dictionary<int, FamilyLevelData>(list.Count);

            foreach (FamilyLevelData d in list)
            {
                dict.Add(d.FamilyLevel, d);
            }
        }
    }

    [Serializable]
    public class FamilyLevelData
    {
        public int FamilyLevel;
        public int ActiveValue;
        public int MemberLimit;
    }
}
