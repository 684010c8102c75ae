/*
 * Holds the worker table as a Unity asset. After Unity deserializes it, OnAfterDeserialize
 * rebuilds dict keyed by worker ID, because Unity does not serialize dictionaries.
 */
namespace SLGSanGuo.DataClass
{
    using UnityEngine;
    using System.Collections.Generic;
    using GOLib.ExtendType;

    /// <summary>
    /// 工人表 静态配置文件
    /// </summary>
    public class WorkerDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<WorkerData>
    {
        public List<WorkerData> list;
        public Dictionary<int, WorkerData> dict;

        public List<WorkerData> List { get { return list; } set { list = value; } }

        public void OnBeforeSerialize() { }

        public void OnAfterDeserialize()
        {
            dict = new Dictionary<int, WorkerData>(list.Count);

            foreach (WorkerData cb in list)
            {
                // No Arrange step runs, so rows are stored exactly as loaded. A repeated ID makes
                // Add throw and leaves dict holding only the rows before it.
                dict.Add(cb.ID, cb);
            }
        }
    }

    /// <summary>
    /// 存储数据的类的定义
    /// </summary>
    [System.Serializable]
    public class WorkerData
    {
        #region 字段
        public int ID;                  // 工人ID
        public int ConsumeFood;         // 消耗粮食
        public int ProduceResource;     // 产出资源数
        public string Image;                // 图片资源
        #endregion 
    }
}
