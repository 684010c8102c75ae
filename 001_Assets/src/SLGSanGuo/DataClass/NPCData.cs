/*
 * Loads NPC rows from a Unity asset and, after deserialization, calls each row's Arrange before
 * indexing the row by ID in dict.
 */
namespace SLGSanGuo.DataClass
{
    using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// npc 数据
	/// </summary>
	public class NPCDatas: ScriptableObject, ISerializationCallbackReceiver, IDatas<NPCData>
	{
		public List<NPCData> list;
		public Dictionary<int, NPCData> dict;

		public List<NPCData> List { get { return list; } set { list = value; } }

		public void OnBeforeSerialize() { }

		public void OnAfterDeserialize()
		{
			dict = new Dictionary<int, NPCData>(list.Count);

			foreach (NPCData cb in list)
			{
				cb.Arrange();
				dict.Add(cb.ID, cb);
			}
		}
	}
	
	/// <summary>
	/// npc基础数据类
	/// </summary>
	[System.Serializable]
    public class NPCData
    {
		public int ID;//npcid
		public string Image;//图片
        /// <summary>
        /// Has an empty body, so the Arrange call made for each row during loading changes nothing.
        /// </summary>
        public void Arrange()
        {

        }

        
	}
}
