/*
 * Keeps the recharge activity rows in a serialized Unity asset. OnAfterDeserialize rebuilds dict
 * from list, keyed by ID, because Unity does not serialize dictionaries. No row is post-processed,
 * so every field is used as stored.
 */
namespace SLGSanGuo.DataClass
{
    using UnityEngine;
    using System.Collections.Generic;
    using GOLib.ExtendType;

    /// <summary>
    /// 运营充值活动表 静态配置文件
    /// </summary>
    public class RechargeDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<RechargeData>
    {
        public List<RechargeData> list;
        public Dictionary<int, RechargeData> dict;

        public List<RechargeData> List { get { return list; } set { list = value; } }

        public void OnBeforeSerialize() { }

        public void OnAfterDeserialize()
        {
            // Throws if list is null. A duplicate ID makes Add throw and stops the rebuild
            // partway.
            dict = new Dictionary<int, RechargeData>(list.Count);

            foreach (RechargeData cb in list)
            {
                dict.Add(cb.ID, cb);
            }
        }
    }

    /// <summary>
    /// 存储数据的类的定义
    /// </summary>
    [System.Serializable]
    public class RechargeData
    {
        #region 属性
        public int ID;                  // ID
        public string Name;                 // 名称
        public int Type;                // 充值类型
        public int Rule;                // 规则
        /// <summary>
        /// Price is kept as text, and nothing in this file parses it into a number.
        /// </summary>
        public string Price;                // 支付金额
        public int Number;              // 数量
        public int LimitTimeReward;     // 限时免费次数
        public int OverTimeReward;      // 先获得后付费次数
        public int Reward;              // 支付赠送次数
        public int Rebate;              // 返利金额
        public int Gifts;               // 开服天数
        public string Image;                // 图片名称
        public int DailyGiftID;         // 每日礼包ID
        #endregion
    }
}
