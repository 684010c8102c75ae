/*
 * Holds the event table as a Unity asset: rows are serialized in list, and after Unity
 * deserializes the asset, OnAfterDeserialize rebuilds dict so each row can be found by its ID.
 */
namespace SLGSanGuo.DataClass
{
    using UnityEngine;
    using System.Collections.Generic;

    /// <summary>
    /// 事件表 静态配置文件
    /// </summary>
    public class EventDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<EventData>
    {
        public List<EventData> list;
        public Dictionary<int, EventData> dict;

        public List<EventData> List { get { return list; } set { list = value; } }

        public void OnBeforeSerialize() { }

        public void OnAfterDeserialize()
        {
            // Unity does not serialize Dictionary fields, so dict is rebuilt here from list. list
            // must be non-null, and Add throws if two rows share an ID.
            dict = new Dictionary<int, EventData>(list.Count);

            foreach (EventData cb in list)
            {
                dict.Add(cb.ID, cb);
            }
        }
    }

    /// <summary>
    /// 存储数据的类的定义
    /// </summary>
    [System.Serializable]
    public class EventData
    {
        #region 字段
        public int ID;                              // 事件ID
        public int Event;                           // 事件类型
        public int CityLevel;                       // 城建等级
        public int Weight;                          // 事件权重
        #endregion
    }
}
