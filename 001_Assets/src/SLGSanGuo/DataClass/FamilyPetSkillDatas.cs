/*
 * Loads family pet skill rows and, after Unity deserializes them, indexes each one by ID in dict.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace SLGSanGuo.DataClass
{
    public class FamilyPetSkillDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<FamilyPetSkillData>
    {
        public List<FamilyPetSkillData> list;
        public Dictionary<int, FamilyPetSkillData> dict;

        public List<FamilyPetSkillData> List
        {
            get { return list; }
            set { list = value; }
        }

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            // dict is rebuilt from list on each deserialization. A duplicate ID makes Add throw
            // ArgumentException.
            dict = new Dictionary<int, FamilyPetSkillData>(list.Count);

            foreach (FamilyPetSkillData d in list)
            {
                dict.Add(d.ID, d);
            }
        }
    }

    [Serializable]
    public class FamilyPetSkillData
    {
        public int ID;
        public int SkillType;
        /// <summary>
        /// Building and BuildingEffect are stored as raw strings, and this class does not parse
        /// them.
        /// </summary>
        public string Building;
        public int Effect;
        public string BuildingEffect;
    }
}
