/*
 * Loads resource rows from a Unity asset and, after deserialization, calls Arrange on each row and
 * then indexes it by ID. Arrange derives ConsumeResourceList and PickupNumRange from the raw
 * columns, so those two fields hold values only after loading has run.
 */
namespace SLGSanGuo.DataClass
{
    using UnityEngine;
    using System.Collections.Generic;
    using System;
    using GOLib.ExtendType;

    /// <summary>
    /// 资源表 静态配置文件
    /// </summary>
    public class ResourceDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<ResourceData>
    {
        public List<ResourceData> list;
        public Dictionary<int, ResourceData> dict;

        public List<ResourceData> List { get { return list; } set { list = value; } }

        public void OnBeforeSerialize() { }

        public void OnAfterDeserialize()
        {
            dict = new Dictionary<int, ResourceData>(list.Count);

            foreach (ResourceData cb in list)
            {
                cb.Arrange();
                dict.Add(cb.ID, cb);
            }
                
        }
    }

    /// <summary>
    /// 存储数据的类的定义
    /// </summary>
    [System.Serializable]
    public class ResourceData
    {
        #region 字段
        public int ID;                  // ID
        public int ResourceType;        // 资源类型
        public int ResourceRank;        // 资源等级
        public int Quality;             // 资源品质
        public int ConsumeResource1;    // 升级消耗资源1
        public int ConsumeResourceCount1; // 升级消耗资源1
        public int ConsumeResource2;    // 升级消耗资源2
        public int ConsumeResourceCount2; // 升级消耗资源2
        public int CityLevel;           // 城建等级
        public string PickupNum;            // 采集数目
        public int PickupWeight;        // 采集权重
        public int StoreHouseIndex;     // 仓库
        public string Image;                // 图片资源
        #endregion

        public List<Pair<int, int>> ConsumeResourceList = new List<Pair<int, int>>(2);
        public IntRange PickupNumRange;

        public void Arrange()
        {
            // The list is filled only while it is empty, so a second Arrange adds no duplicate
            // pairs. A pair is added only for a nonzero resource ID, and its count is copied as
            // is, even when it is zero. For example, ConsumeResource1 = 0 with ConsumeResource2 =
            // 7 gives one pair whose first item is 7.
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
            }

            // Unlike the list, the range is parsed again from the PickupNum text on every call.
            PickupNumRange = IntRange.Parse(PickupNum);
        }
    }
}
