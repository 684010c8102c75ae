/*
 * Loads family pet rows and, after Unity deserializes them, indexes each one by ID in dict. The
 * string fields are stored as given.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace SLGSanGuo.DataClass
{
    public class FamilyPetDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<FamilyPetData>
    {
        public List<FamilyPetData> list;
        public Dictionary<int, FamilyPetData> dict;

        public List<FamilyPetData> List
        {
            get { return list; }
            set { list = value; }
        }

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            // Rebuilt from list each time Unity deserializes the asset. A duplicate ID makes Add
            // throw ArgumentException.
            dict = new Dictionary<int, FamilyPetData>(list.Count);

            foreach (FamilyPetData d in list)
            {
                dict.Add(d.ID, d);
            }
        }
    }

    [Serializable]
    public class FamilyPetData
    {
        public int ID;
        public int Skill1;
        public int Skill2;
        public int Halo;
        public int HaloEffectValue;
        public int HaloNeedResource;
        public int HaloNeedNum;
        public int Times;
        public int Frequency;
        /// <summary>
        /// Pet1, Pet2 and PrefabPath are kept as raw strings, and this class neither splits nor
        /// checks them.
        /// </summary>
        public string Pet1;
        public string Pet2;
        public string PrefabPath;
    }
}
