/*
 * Loads the tax level table from a Unity asset. After deserialization, each row's Arrange parses
 * its three cost strings into IntRange fields, and the row is then indexed in dict.
 */
namespace SLGSanGuo.DataClass
{
    using UnityEngine;
    using System.Collections.Generic;
    using GOLib.ExtendType;

    /// <summary>
    /// 城建等级表 静态配置文件
    /// </summary>
    public class TaxLevelDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<TaxLevelData> 
    {
        public List<TaxLevelData> list;
        public Dictionary<int, TaxLevelData> dict;

        public List<TaxLevelData> List { get { return list; } set { list = value; } }

        public void OnBeforeSerialize() { }

        public void OnAfterDeserialize()
        {
            dict = new Dictionary<int, TaxLevelData>(list.Count);

            foreach (TaxLevelData cb in list)
            {
                cb.Arrange();
                // Keyed by Level, not by an ID field, so lookups take the level number. Two rows
                // with the same Level make Add throw.
                dict.Add(cb.Level, cb);
            }
        }
    }

    /// <summary>
    /// 存储数据的类的定义
    /// </summary>
    [System.Serializable]
    public class TaxLevelData
    {
        #region 字段
        public int Level;               // 等级
        public string WheatCount;           // 粮食所需数
        public string GoldCount;            // 金钱需求数
        public string DiamondCount;         // 元宝需求数
        #endregion

        public IntRange WheatCountRange;
        public IntRange GoldCountRange;
        public IntRange DiamondCountRange;

        /// <summary>
        /// Parses again on every call, so the ranges always follow the current text fields.
        /// </summary>
        public void Arrange()
        {
            WheatCountRange = IntRange.Parse(WheatCount);
            GoldCountRange = IntRange.Parse(GoldCount);
            DiamondCountRange = IntRange.Parse(DiamondCount);
        }
    }
}
