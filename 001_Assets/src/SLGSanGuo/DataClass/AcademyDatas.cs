/*
 * Keeps the academy rows that Unity deserializes into list, and after deserialization indexes them
 * by AcademyLevel in dict. Before a row is indexed, its non-zero resource slots are gathered into
 * ConsumeResourceList. Unity does not serialize Dictionary fields, so dict exists only after
 * OnAfterDeserialize has rebuilt it from list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GOLib.ExtendType;

namespace SLGSanGuo.DataClass
{
    public class AcademyDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<AcademyData>
    {
        public List<AcademyData> list;
        public Dictionary<int, AcademyData> dict;

        public List<AcademyData> List
        {
            get { return list; }
            set { list = value; }
        }

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            // Capacity is set to list.Count so the dictionary does not grow while it fills.
            // AcademyLevel is the key, so two rows with the same level make Add throw
            // ArgumentException.
            dict = new Dictionary<int, AcademyData>(list.Count);

            foreach (AcademyData d in list)
            {
                // Arrange runs before indexing, so every row reached through dict already has its
                // ConsumeResourceList filled.
                d.Arrange();
                dict.Add(d.AcademyLevel, d);
            }
        }
    }

    [Serializable]
    public class AcademyData
    {
        public int AcademyLevel;
        public int ResearchType;
        public int Soldier;
        public int SoldierTransfer;
        public int MaxLevel;
        public int ResearchValue;
        public int ConsumeResource1;
        public int ConsumeResourceCount1;
        public int ConsumeResource2;
        public int ConsumeResourceCount2;
        public int ConsumeResource3;
        public int ConsumeResourceCount3;
        public int ResearchTime;
        public int Warbook;
        /// <summary>
        /// Arrange fills this from the three numbered resource/count slots in slot order, skipping
        /// any slot whose resource id is 0.
        /// </summary>
        public List<Pair<int, int>> ConsumeResourceList = new List<Pair<int, int>>(3);

        public void Arrange()
        {
            // The empty-list check means a second call appends nothing. Example: resources 5, 0, 7
            // with counts 100, 0, 20 give [(5,100), (7,20)].
            if (ConsumeResourceList.Count == 0)
            {
                if (ConsumeResource1 != 0)
                {
                    ConsumeResourceList.Add(new Pair<int, int>(ConsumeResource1, ConsumeResourceCount1));
                }

                if (ConsumeResource2 != 0)
                {
                    ConsumeResourceList.Add(new Pair<int, int>(ConsumeResource2, ConsumeResourceCount2));
                }

                if (ConsumeResource3 != 0)
                {
                    ConsumeResourceList.Add(new Pair<int, int>(ConsumeResource3, ConsumeResourceCount3));
                }
            }
        }
    }
}
