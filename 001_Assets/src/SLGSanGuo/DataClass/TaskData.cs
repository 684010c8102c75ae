/*
 * Holds two Unity asset tables: task rows indexed by ID, and event task rows that have no ID. Both
 * call Arrange on each row after Unity deserializes the asset. Both Arrange methods are empty, so
 * loading only builds the task dict.
 */
namespace SLGSanGuo.DataClass
{
    using UnityEngine;
    using System.Collections.Generic;
    using GOLib.ExtendType;

    public class TaskDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<TaskData>
    {
        public List<TaskData> list;
        public Dictionary<int, TaskData> dict;

        public List<TaskData> List { get { return list; } set { list = value; } }

        public void OnBeforeSerialize() { }

        public void OnAfterDeserialize()
        {
            // Unity does not serialize Dictionary fields, so dict is rebuilt here. A null list
            // throws, and a repeated task ID makes Add throw.
            dict = new Dictionary<int, TaskData>(list.Count);

            foreach (TaskData cb in list)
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
    public class TaskData
    {
        #region 字段
        public int ID;                  // 任务ID
		public int Type;                // 任务类型
        public int Pretask;             // 前置任务
        public int Condition;           // 触发条件
        public int ConditionValue;      // 触发条件值
        public int PublisherType;       // 发布者类型
        public int PublisherValue;      // 发布者值
        public int TargetType;          // 目标类型
        public int TargetID;            // 目标ID
        public int TargetValue;         // 目标值
        public int TaskReward;          // 任务奖励
        public int Jump;                // 跳转系统
        #endregion

        public void Arrange()
        {
        }
    }

    public class EventTaskDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<EventTaskData>
    {
        public List<EventTaskData> list;
        public Dictionary<int, EventTaskData> dict;

        public List<EventTaskData> List { get { return list; } set { list = value; } }

        public void OnBeforeSerialize() { }

        public void OnAfterDeserialize()
        {
            // dict is given only a capacity. Each row's Arrange is called, but no row is added,
            // because EventTaskData has no key field; dict stays empty and list holds the rows.
            dict = new Dictionary<int, EventTaskData>(list.Count);

            foreach (EventTaskData cb in list)
            {
                cb.Arrange();
            }
        }
    }

    [System.Serializable]
    public class EventTaskData
    {
        #region 字段
        /// <summary>
        /// Unlike the other fields, this name is lowercase. Unity matches stored data to field
        /// names, so renaming it would drop the values already saved in the asset.
        /// </summary>
        public int level;                   // 等级
        public int Task;                // 任务
        public int Weight;              // 权重

        #endregion

        public void Arrange()
        {

        }
    }
}
