/*
 * Builds a 32 by 32 grid of cell values from map rows. Each FactionMapData row holds 32 column
 * fields, C1 to C32. Arrange copies them into a dictionary keyed by column index.
 * OnAfterDeserialize then writes each row into rowColumn, using the row's position in list as the
 * first index. The order of list therefore sets the grid's row order, and rowColumn[r, c] holds
 * column field c+1 of the r-th list entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace SLGSanGuo.DataClass
{
    public class FactionMapDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<FactionMapData>
    {
        /// <summary>
        /// Limits both the grid and the number of column fields. A 33rd entry in list would index
        /// past rowColumn and throw IndexOutOfRangeException.
        /// </summary>
        public const int ROW_COLUMN_MAX_COUNT = 32;

        public List<FactionMapData> list;
        public Dictionary<int, FactionMapData> dict;
        /// <summary>
        /// Indexed [row, column], both zero-based. Cells that no row writes keep the default value
        /// 0.
        /// </summary>
        public int[,] rowColumn = new int[ROW_COLUMN_MAX_COUNT, ROW_COLUMN_MAX_COUNT];

        public List<FactionMapData> List
        {
            get { return list; }
            set { list = value; }
        }

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            dict = new Dictionary<int, FactionMapData>(list.Count);

            // key1 counts rows in list order and becomes the first grid index, so the first list
            // entry is row 0.
            int key1 = 0;
            foreach (FactionMapData d in list)
            {
                d.Arrange();

                // Each pair maps a zero-based column to its value. For example, if the third list
                // entry has C5 = 7, then rowColumn[2, 4] becomes 7.
                foreach (KeyValuePair<int, int> pair in d.row)
                {
                    rowColumn[key1, pair.Key] = pair.Value;
                }

                key1++;
            }
        }
    }

    [Serializable]
    public class FactionMapData
    {
        public int C1;
        public int C2;
        public int C3;
        public int C4;
        public int C5;

        public int C6;
        public int C7;
        public int C8;
        public int C9;
        public int C10;

        public int C11;
        public int C12;
        public int C13;
        public int C14;
        public int C15;

        public int C16;
        public int C17;
        public int C18;
        public int C19;
        public int C20;

        public int C21;
        public int C22;
        public int C23;
        public int C24;
        public int C25;

        public int C26;
        public int C27;
        public int C28;
        public int C29;
        public int C30;

        public int C31;
        public int C32;

        /// <summary>
        /// Maps column index to value, with a capacity of 32. Arrange fills it and
        /// FactionMapDatas.OnAfterDeserialize reads it.
        /// </summary>
        public Dictionary<int, int> row = new Dictionary<int, int>(FactionMapDatas.ROW_COLUMN_MAX_COUNT);

        public void Arrange()
        {
            // Filled only when empty, so calling Arrange again on the same row does not make Add
            // throw for keys already present.
            if (row.Count == 0)
            {
                // i starts at 0 so that C1 lands at key 0, matching the zero-based column index in
                // rowColumn. Each post-increment moves to the next column, ending at key 31 for
                // C32.
                int i = 0;

                row.Add(i++, C1);
                row.Add(i++, C2);
                row.Add(i++, C3);
                row.Add(i++, C4);
                row.Add(i++, C5);

                row.Add(i++, C6);
                row.Add(i++, C7);
                row.Add(i++, C8);
                row.Add(i++, C9);
                row.Add(i++, C10);

                row.Add(i++, C11);
                row.Add(i++, C12);
                row.Add(i++, C13);
                row.Add(i++, C14);
                row.Add(i++, C15);

                row.Add(i++, C16);
                row.Add(i++, C17);
                row.Add(i++, C18);
                row.Add(i++, C19);
                row.Add(i++, C20);

                row.Add(i++, C21);
                row.Add(i++, C22);
                row.Add(i++, C23);
                row.Add(i++, C24);
                row.Add(i++, C25);

                row.Add(i++, C26);
                row.Add(i++, C27);
                row.Add(i++, C28);
                row.Add(i++, C29);
                row.Add(i++, C30);

                row.Add(i++, C31);
                row.Add(i++, C32);
            }
        }
    }
}
