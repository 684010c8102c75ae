/*
 * Keeps the army rows that Unity deserializes into list and, after deserialization, indexes them
 * by ID in dict for lookup; no row is changed on the way.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace SLGSanGuo.DataClass
{
    public class ArmyDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<ArmyData>
    {
        public List<ArmyData> list;
        public Dictionary<int, ArmyData> dict;

        public List<ArmyData> List
        {
            get { return list; }
            set { list = value; }
        }

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            // dict is rebuilt from list on every deserialization and keyed by ID. A repeated ID
            // makes Dictionary.Add throw ArgumentException, which stops the indexing partway.
            dict = new Dictionary<int, ArmyData>(list.Count);

            foreach (ArmyData d in list)
            {
                dict.Add(d.ID, d);
            }
        }
    }

    [Serializable]
    public class ArmyData
    {
        public int ID;
        public int UnlockType;
        public int ArmyType;
        public int NeedCityLevel;
        public int NeedBuilding;
        public int NeedBuildingLevel;
        public int Soldier;
    }
}
