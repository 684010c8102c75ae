/*
 * Indexes growth fund rows by Level after Unity deserializes them. Before indexing, each row's
 * four numbered reward slots are flattened into three parallel lists. RewardIdList, RewardTypeList
 * and RewardCountList always have the same length, and index i in each describes the same reward,
 * so callers can walk them together.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace SLGSanGuo.DataClass
{
    public class GrowFundDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<GrowFundData>
    {
        public List<GrowFundData> list;
        public Dictionary<int, GrowFundData> dict;

        public List<GrowFundData> List
        {
            get { return list; }
            set { list = value; }
        }

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            dict = new Dictionary<int, GrowFundData>(list.Count);

            foreach (GrowFundData d in list)
            {
                // Arrange runs first, so every row reached through dict has its reward lists
                // filled.
                d.Arrange();
                // Level must be unique, because a duplicate makes Add throw ArgumentException.
                dict.Add(d.Level, d);
            }
        }
    }

    [Serializable]
    public class GrowFundData
    {
        public int Level;
        public int Reward1Type;
        public int Reward1;
        public int Reward1Count;
        public int Reward2Type;
        public int Reward2;
        public int Reward2Count;
        public int Reward3Type;
        public int Reward3;
        public int Reward3Count;
        public int Reward4Type;
        public int Reward4;
        public int Reward4Count;
        /// <summary>
        /// These parallel lists follow slot order. A slot is included only when its reward id is
        /// non-zero, so an id of 0 marks the slot as unused even if its type or count is set.
        /// </summary>
        public List<int> RewardIdList = new List<int>();
        public List<int> RewardTypeList = new List<int>();
        public List<int> RewardCountList = new List<int>();

        public void Arrange()
        {
            // Checking RewardIdList alone is enough because all three lists grow together, and the
            // check keeps a repeat call from appending twice. Example: Reward1 = 10, Reward2 = 0,
            // Reward3 = 12 gives ids [10, 12], with the types and counts of slots 1 and 3.
            if (RewardIdList.Count == 0)
            {
                if (Reward1 != 0)
                {
                    RewardIdList.Add(Reward1);
                    RewardTypeList.Add(Reward1Type);
                    RewardCountList.Add(Reward1Count);
                }

                if (Reward2 != 0)
                {
                    RewardIdList.Add(Reward2);
                    RewardTypeList.Add(Reward2Type);
                    RewardCountList.Add(Reward2Count);
                }

                if (Reward3 != 0)
                {
                    RewardIdList.Add(Reward3);
                    RewardTypeList.Add(Reward3Type);
                    RewardCountList.Add(Reward3Count);
                }

                if (Reward4 != 0)
                {
                    RewardIdList.Add(Reward4);
                    RewardTypeList.Add(Reward4Type);
                    RewardCountList.Add(Reward4Count);
                }
            }
        }
    }
}
