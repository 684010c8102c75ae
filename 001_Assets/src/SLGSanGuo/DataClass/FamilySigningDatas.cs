/*
 * Groups family sign-in rows by FamilyLevel. After deserialization, dict maps each level to a list
 * of its rows, kept in the order they appear in list. Unlike the one-row-per-key tables, several
 * rows may share a level, so duplicates are expected here.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace SLGSanGuo.DataClass
{
    public class FamilySigningDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<FamilySigningData>
    {
        public List<FamilySigningData> list;
        public Dictionary<int, List<FamilySigningData>> dict;

        public List<FamilySigningData> List
        {
            get { return list; }
            set { list = value; }
        }

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            // list.Count is an upper bound on the number of distinct levels, so the dictionary
            // never needs to grow.
            dict = new Dictionary<int, List<FamilySigningData>>(list.Count);

            foreach (FamilySigningData d in list)
            {
                // The first row seen for a level creates that level's bucket. The capacity of 7 is
                // only a starting size, and a level can hold more rows.
                if (!dict.ContainsKey(d.FamilyLevel))
                {
                    dict.Add(d.FamilyLevel, new List<FamilySigningData>(7));
                }

                dict[d.FamilyLevel].Add(d);
            }
        }
    }

    [Serializable]
    public class FamilySigningData
    {
        /// <summary>
        /// Named codes that callers can compare with Reward1Type; nothing inside this class reads
        /// them.
        /// </summary>
        public const int REWARD_TYPE_RESOURCE = 1;
        public const int REWARD_TYPE_HERO = 2;
        public const int REWARD_TYPE_SOLDIER = 3;
        public const int REWARD_TYPE_YUANBAO = 4;
        public const int REWARD_TYPE_AP = 5;

        public int ID;
        public int FamilyLevel;
        public int Date;
        public int Reward1Type;
        public int Reward1ID;
        public int Reward1Num;
    }
}
