/*
 * Loads faction battle office rows and, after Unity deserializes them, indexes each one by ID in
 * dict.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace SLGSanGuo.DataClass
{
    public class FactionBattleOfficeDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<FactionBattleOfficeData>
    {
        public List<FactionBattleOfficeData> list;
        public Dictionary<int, FactionBattleOfficeData> dict;

        public List<FactionBattleOfficeData> List
        {
            get { return list; }
            set { list = value; }
        }

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            // dict is rebuilt from list each time. A duplicate ID makes Add throw
            // ArgumentException.
            dict = new Dictionary<int, FactionBattleOfficeData>(list.Count);

            foreach (FactionBattleOfficeData d in list)
            {
                dict.Add(d.ID, d);
            }
        }
    }

    [Serializable]
    public class FactionBattleOfficeData
    {
        public int ID;
        public int Name;
        public int MedalNum;
        /// <summary>
        /// Salary is kept as the raw string from the row, and nothing here parses it.
        /// </summary>
        public string Salary;
    }
}
