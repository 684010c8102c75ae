/*
 * Loads family pet growth rows and, after Unity deserializes them, indexes each one by Level in
 * dict.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace SLGSanGuo.DataClass
{
    public class FamilyPetGrowDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<FamilyPetGrowData>
    {
        public List<FamilyPetGrowData> list;
        public Dictionary<int, FamilyPetGrowData> dict;

        public List<FamilyPetGrowData> List
        {
            get { return list; }
            set { list = value; }
        }

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            // Keyed by Level, so each level may appear once. A repeated level makes Add throw
            // ArgumentException.
            dict = new Dictionary<int, FamilyPetGrowData>(list.Count);

            foreach (FamilyPetGrowData d in list)
            {
                dict.Add(d.Level, d);
            }
        }
    }

    [Serializable]
    public class FamilyPetGrowData
    {
        public int Level;
        public int Resource;
        public int ResourceNum;
    }
}
