/*
 * Loads faction battle rows and, once Unity has deserialized them, calls each row's Arrange and
 * then indexes the row by ID in dict.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace SLGSanGuo.DataClass
{
    public class FactionBattleDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<FactionBattleData>
    {
        public List<FactionBattleData> list;
        public Dictionary<int, FactionBattleData> dict;

        public List<FactionBattleData> List
        {
            get { return list; }
            set { list = value; }
        }

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            dict = new Dictionary<int, FactionBattleData>(list.Count);

            foreach (FactionBattleData d in list)
            {
                // Arrange runs before the row becomes reachable through dict, so anything it
                // derives is ready for lookups.
                d.Arrange();
                // IDs must be unique, because Dictionary.Add throws ArgumentException on a
                // duplicate.
                dict.Add(d.ID, d);
            }
        }
    }

    [Serializable]
    public class FactionBattleData
    {
        public int ID;
        public int Commander1;
        public int Commander2;
        public int MapWidth;
        public int MapHeight;
        public int Reward;
        public int Troopship;

        /// <summary>
        /// No field is derived, so the body is empty, but OnAfterDeserialize still calls it once
        /// for each row.
        /// </summary>
        public void Arrange()
        {
        }
    }
}
