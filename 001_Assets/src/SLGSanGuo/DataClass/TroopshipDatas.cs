/*
 * Loads troopship rows and, after Unity deserializes them, calls each row's Arrange and then
 * indexes the row by ID in dict for lookup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace SLGSanGuo.DataClass
{
    public class TroopshipDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<TroopshipData>
    {
        public List<TroopshipData> list;
        public Dictionary<int, TroopshipData> dict;

        public List<TroopshipData> List
        {
            get { return list; }
            set { list = value; }
        }

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            dict = new Dictionary<int, TroopshipData>(list.Count);

            foreach (TroopshipData d in list)
            {
                // Arrange runs before indexing, so anything it derives is set before the row can
                // be found through dict.
                d.Arrange();
                // A duplicate ID makes Add throw ArgumentException.
                dict.Add(d.ID, d);
            }
        }
    }

    [Serializable]
    public class TroopshipData
    {
        public int ID;
        public int Faction;
        public int Coordinate;
        public int TargetCell;
        public int ArriveTime;

        /// <summary>
        /// No field is derived, so the body is empty, but OnAfterDeserialize calls it once for each
        /// row.
        /// </summary>
        public void Arrange()
        {
        }
    }
}
