/*
 * Loads faction terrain rows and, after Unity deserializes them, indexes each one by ID in dict so
 * that callers can look up a terrain entry directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace SLGSanGuo.DataClass
{
    public class FactionTerrainDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<FactionTerrainData>
    {
        public List<FactionTerrainData> list;
        public Dictionary<int, FactionTerrainData> dict;

        public List<FactionTerrainData> List
        {
            get { return list; }
            set { list = value; }
        }

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            // dict is rebuilt from list on each deserialization. A repeated ID makes Add throw
            // ArgumentException.
            dict = new Dictionary<int, FactionTerrainData>(list.Count);

            foreach (FactionTerrainData d in list)
            {
                dict.Add(d.ID, d);
            }
        }
    }

    [Serializable]
    public class FactionTerrainData
    {
        public int ID;
        public int TerrainType;
        public int PassTime;
        public string Image;
    }
}
