/*
 * Loads text entries from a Unity asset and, after deserialization, indexes them by string ID in
 * dict for lookup.
 */
namespace SLGSanGuo.DataClass
{
    using UnityEngine;
    using System.Collections.Generic;

    /// <summary>
    /// 动态文本表
    /// </summary>
    public class TextDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<TextData>
    {
        public List<TextData> list;
        public Dictionary<string, TextData> dict;

        public List<TextData> List { get { return list; } set { list = value; } }

        public void OnBeforeSerialize() { }

        public void OnAfterDeserialize()
        {
            dict = new  Dictionary<string, TextData>(list.Count);
            foreach (TextData cb in list)
            {
                // A repeated ID is logged as a warning and skipped, so the first row with that ID
                // is kept and loading carries on. A null ID makes ContainsKey throw.
                if (dict.ContainsKey(cb.ID))
                    Debug.LogWarning(">>>>>>>>> " + cb.ID);
                else
                    dict.Add(cb.ID, cb);
            }
        }
    }

    [System.Serializable]
    public class TextData
    {
        #region 属性
        public string ID;
        public string text;
        #endregion
    }
}
