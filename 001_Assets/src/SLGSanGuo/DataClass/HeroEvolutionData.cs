/*
 * Stores hero evolution rows as a Unity asset and, once Unity has deserialized it, indexes them by
 * ID in dict, which is not serialized and so is rebuilt on every load.
 */
namespace SLGSanGuo.DataClass
{
    using System.Collections.Generic;
    using UnityEngine;

    public class HeroEvolutionDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<HeroEvolutionData>
    {
        public List<HeroEvolutionData> list;
        public Dictionary<int, HeroEvolutionData> dict;

        public List<HeroEvolutionData> List { get { return list; } set { list = value; } }

        public void OnBeforeSerialize() { }

        public void OnAfterDeserialize()
        {
            dict = new Dictionary<int, HeroEvolutionData>(list.Count);

            foreach (HeroEvolutionData cb in list)
            {
                // Rows are keyed only by ID, so two rows with the same ID make Add throw, even
                // when their Quality or Level differ.
                dict.Add(cb.ID, cb);
            }
        }
    }

    /// <summary>
    /// 武将转生数据类
    /// </summary>
    [System.Serializable]
    public class HeroEvolutionData
    {
        #region 属性
        public int ID;              // 英雄id
        public int Quality;         // 英雄转生当前品质
        public int Level;           // 英雄转生等级
        public int ConsumeCount;        // 消耗其他武将数量
        public int Money;          // 消耗金钱
        public float Ratio;         // 属性提高百分比       
        #endregion
    }
}
