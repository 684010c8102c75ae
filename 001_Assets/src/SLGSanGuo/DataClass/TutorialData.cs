/*
 * Stores tutorial step rows in a Unity asset and, once Unity has deserialized it, rebuilds dict so
 * each step can be looked up by ID.
 */
namespace SLGSanGuo.DataClass
{
    using UnityEngine;
    using System.Collections.Generic;

    /// <summary>
    /// 新手引导表 静态配置文件
    /// </summary>
    public class TutorialDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<TutorialData>
    {
        public List<TutorialData> list;
        public Dictionary<int, TutorialData> dict;

        public List<TutorialData> List { get { return list; } set { list = value; } }

        public void OnBeforeSerialize() { }

        public void OnAfterDeserialize()
        {
            // Rows are stored as loaded, with no Arrange step. list must be non-null, and a
            // repeated ID makes Add throw partway, leaving dict with only the rows before it.
            dict = new Dictionary<int, TutorialData>(list.Count);
            foreach (TutorialData cb in list) 
            {
				dict.Add(cb.ID, cb);
            }
        }
    }

    /// <summary>
    /// 存储数据的类的定义
    /// </summary>
    [System.Serializable]
    public class TutorialData
    {
        #region 属性
        public int ID;                  // ID
        public int ActionIndex;         // 调用函数索引
        public int IndicatorIndex;      // 指引索引
        public int DialogOffset;        // 对话偏移
        public string Speaker;              // 说话对象
        public int ScreenMask;          // 是否导致一个屏模
        public int ScreenBlock;         // 是否导致屏蔽
        public int SpeakIndex;          // 说话的动作索引
        #endregion
    }
}
