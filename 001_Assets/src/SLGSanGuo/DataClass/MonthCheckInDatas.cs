/*
 * Files daily check-in rows into a month-then-day lookup. dict is given one inner dictionary for
 * each month from 1 to 12 before any row is read, and each row is then added under its Month and
 * Day.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace SLGSanGuo.DataClass
{
    public class MonthCheckInDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<MonthCheckInData>
    {
        public List<MonthCheckInData> list;
        public Dictionary<int, Dictionary<int, MonthCheckInData>> dict;

        public List<MonthCheckInData> List
        {
            get { return list; }
            set { list = value; }
        }

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            dict = new Dictionary<int, Dictionary<int, MonthCheckInData>>(12);
            // All twelve months are created even when no rows exist for them, so looking up any
            // month from 1 to 12 finds a dictionary, possibly an empty one.
            for (int i = 1; i <= 12; i++)
            {
                dict.Add(i, new Dictionary<int, MonthCheckInData>());
            }

            foreach (MonthCheckInData d in list)
            {
                // A Month outside 1 to 12 throws KeyNotFoundException, and a repeated Month/Day
                // pair throws ArgumentException.
                dict[d.Month].Add(d.Day, d);
            }
        }
    }

    [Serializable]
    public class MonthCheckInData
    {
        public int Month;
        public int Day;
        public int Reward1Type;
        public int Reward1;
        public int Reward1Count;
        public int VIPDouble;
    }
}
