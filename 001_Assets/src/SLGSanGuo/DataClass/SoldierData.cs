/*
 * Loads soldier type rows from a Unity asset; after deserialization each row's Arrange runs and
 * the row is indexed by ID. Arrange regroups the per-level columns into lists indexed by position
 * 0 to 2, so code can pick a stat by position instead of by field name. Each list is filled only
 * while it is empty, so repeated calls add nothing.
 */
namespace SLGSanGuo.DataClass
{
    using UnityEngine;
    using System.Collections.Generic;

    public class SoldierDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<SoldierData>
    {
        public List<SoldierData> list;
        public Dictionary<int, SoldierData> dict;

        public List<SoldierData> List { get { return list; } set { list = value; } }

        public void OnBeforeSerialize() { }

        public void OnAfterDeserialize()
        {
            // dict is rebuilt from list on each load because Unity does not serialize
            // dictionaries; a duplicate ID throws.
            dict = new Dictionary<int, SoldierData>(list.Count);

            foreach (SoldierData cb in list)
            {
                cb.Arrange();
                dict.Add(cb.ID, cb);
            }   
        }
    }

    /// <summary>
    /// 武将兵种资源数据类
    /// </summary>
    [System.Serializable]
    public class SoldierData
    {
        #region 属性
        public int ID;              // 兵种ID
        /// <summary>
        /// 1000:木材
        /// 1001:铁矿
        /// 1002:粮食
        /// 1003:铜矿
        /// 1004:石料
        /// </summary>
        public int UnlockType;      // 兵种解锁需求
        /// <summary>
        /// 100000:骑兵
        /// 100001:步兵
        /// 100002:弓箭手
        /// </summary>
        public int ArmyType;        // 兵种类型
        /// <summary>
        /// 200000:肉盾
        /// 200001:会打的肉盾
        /// 200002:输出    
        /// 200003:大
        /// 200004:小
        /// 200005:快
        /// 200006:慢
        /// 200007:韩信                 
        /// </summary>
        public int Feature;         // 兵种特性
        public int ConsumeFood;     // 特殊资源消耗
        public int Resource1;       // 等级1资源消耗
        public int Resource2;       // 等级2资源消耗
        public int Resource3;       // 等级3资源消耗
        public int Attack;          // 等级1攻
        public int Defense;         // 等级1防
        public int HP;              // 等级1血
        public int Attack_1;        // 等级2攻
        public int Defense_1;       // 等级2防 
        public int HP_1;            // 等级2血
        public int Attack_2;        // 等级3攻
        public int Defense_2;       // 等级3防
        public int HP_2;            // 等级3血
        public int Speed;           // 兵种速度
        public int MaxLevel;        // 等级1上限
        public int MaxLevel_1;      // 等级2上限
        public int MaxLevel_2;      // 等级3上限
        public int SoldierSkill_1;  // 兵种技能1
        public int SoldierSkill_2;  // 兵种技能2
        public string Image;            // 兵种图片1级
        public string Image_1;          // 兵种图片2级
        public string Image_2;          // 兵种图片3级
        #endregion

        /// <summary>
        /// The derived lists below start empty and are filled by Arrange. All of them except
        /// ResourceList end with exactly three entries.
        /// </summary>
        public List<int> ResourceList = new List<int>(3);
        public List<int> AttackList = new List<int>(3);
        public List<int> DefenceList = new List<int>(3);
        public List<int> HPList = new List<int>(3);
        public List<int> MaxLevelList = new List<int>(3);
        public List<int> SkillList = new List<int>(3);
        public List<string> ImageList = new List<string>(3);

        public void Arrange()
        {
            // Zero entries are dropped here, unlike in the other lists, so positions can shift.
            // Resource1 = 0, Resource2 = 40 and Resource3 = 60 give [40, 60], and ResourceList[0]
            // then holds the second column's value. The list's length can be anywhere from 0 to 3.
            if (ResourceList.Count == 0)
            {
                if (Resource1 != 0) ResourceList.Add(Resource1);
                if (Resource2 != 0) ResourceList.Add(Resource2);
                if (Resource3 != 0) ResourceList.Add(Resource3);
            }

            // The attack, defence, HP, max level and image lists keep all three columns, zeros
            // included, so position i always maps to the i-th column.
            if (AttackList.Count == 0)
            {
                AttackList.Add(Attack);
                AttackList.Add(Attack_1);
                AttackList.Add(Attack_2);
            }

            if (DefenceList.Count == 0)
            {
                DefenceList.Add(Defense);
                DefenceList.Add(Defense_1);
                DefenceList.Add(Defense_2);
            }

            if (HPList.Count == 0)
            {
                HPList.Add(HP);
                HPList.Add(HP_1);
                HPList.Add(HP_2);
            }

            if (MaxLevelList.Count == 0)
            {
                MaxLevelList.Add(MaxLevel);
                MaxLevelList.Add(MaxLevel_1);
                MaxLevelList.Add(MaxLevel_2);
            }

            // Slot 0 is fixed at 0 and the two soldier skills follow at positions 1 and 2, so
            // SoldierSkill_1 is at SkillList[1], not SkillList[0].
            if (SkillList.Count == 0)
            {
                SkillList.Add(0);
                SkillList.Add(SoldierSkill_1);
                SkillList.Add(SoldierSkill_2);
            }

            // Image strings are copied as is, empty ones included, so the list keeps its three
            // positions.
            if (ImageList.Count == 0)
            {
                ImageList.Add(Image);
                ImageList.Add(Image_1);
                ImageList.Add(Image_2);
            }
        }
    }

}
