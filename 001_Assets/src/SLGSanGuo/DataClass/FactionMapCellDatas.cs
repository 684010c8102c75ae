/*
 * Places map cell rows on a grid by their ID. Arrange turns each ID into a zero-based row and
 * column, and OnAfterDeserialize then files the row in cellData, first by row and then by column.
 * This lets callers look a cell up by grid coordinates.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace SLGSanGuo.DataClass
{
    public class FactionMapCellDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<FactionMapCellData>
    {
        public List<FactionMapCellData> list;
        public Dictionary<int, FactionMapCellData> dict;
        /// <summary>
        /// The outer key is the zero-based row and the inner key is the zero-based column. The
        /// capacity of 20 only sets the starting size.
        /// </summary>
        public Dictionary<int, Dictionary<int, FactionMapCellData>> cellData = new Dictionary<int, Dictionary<int, FactionMapCellData>>(20);

        public List<FactionMapCellData> List
        {
            get { return list; }
            set { list = value; }
        }

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            // Cleared first, so a repeated deserialization rebuilds the grid instead of adding
            // keys that already exist.
            cellData.Clear();
            foreach (FactionMapCellData data in list)
            {
                // Must come before the lookups below, because row and column are only set by
                // Arrange.
                data.Arrange();

                if (!cellData.ContainsKey(data.row))
                {
                    Dictionary<int, FactionMapCellData> columnDict = new Dictionary<int, FactionMapCellData>();
                    columnDict.Add(data.column, data);

                    cellData.Add(data.row, columnDict);
                }
                else
                {
                    // If two cells map to the same row and column, Add throws ArgumentException.
                    cellData[data.row].Add(data.column, data);
                }
            }
        }
    }

    [Serializable]
    public class FactionMapCellData
    {
        public int ID;
        public string NameLocKey;
        public string Name;
        public int Side;

        public int row;
        public int column;

        public void Arrange()
        {
            // The ID encodes a one-based row and column as row*100 + column. For example, ID 305
            // gives row 2 and column 4.
            row = ID / 100 - 1;
            if (row < 0)
            {
                row = 0;
            }

            column = ID % 100 - 1;
            // Negative results are clamped to 0, so IDs 100 and 101 both end up at row 0, column
            // 0.
            if (column < 0)
            {
                column = 0;
            }
        }
    }
}
