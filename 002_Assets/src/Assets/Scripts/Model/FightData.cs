/*
 * Holds plain data for battle events. FightData records the event type, the attacker and defender
 * ids, and the losses and new units on each side. FightSkillData adds a skill launch with its
 * array of SkillEffectData. BattleEvents groups the indices of event logs by source event and
 * soldier.
 */
using System;
using System.Collections.Generic;
using PelteLix.Common.Config;
using UnityEngine;

/*战斗事件数据*/
public class FightData
{
    public FightDataType dataType;
    public FightType fightType;
    public int attackId;
    public int defenceId;
    /// <summary>
    /// All four counters start at 0, so a side with no change needs no assignment.
    /// </summary>
    public int aLossNum = 0;
    public int aNewNum = 0;
    public int dLossNum = 0;
    public int dNewNum = 0;
}
public class SkillEffectData
{
    public int eId;     //技能效果ID
    public int state;   //主效果还是副效果
    public int range;   //波及数
    public int ValueType;//数据类型(百分比数值或固定数值)
    public int aSId;    //攻方兵种ID
    public int dSId;    //守方兵种ID
    public int aHId;    //攻方武将ID
    public int dHId;    //守方武将ID
    /// <summary>
    /// Starts at int.MaxValue rather than 0 until it is assigned.
    /// </summary>
    public float effectValue = int.MaxValue;   //增减值（四舍五入取整）
}
public class FightSkillData : FightData
{
    public int id;  //技能Id
    public bool isMySkill;//是否为自己加的技能
    public int launchHeroId;//技能发动武将Id
    public int launchSoldierId;//技能发动军队Id
    public bool launchSuccess;//技能是否发动成功
    public SkillEffectData[] effects;//技能效果数组
    /// <summary>
    /// Besides the rules in the base class, each launch carries any number of effects, and the
    /// effects array may be left null.
    /// </summary>
    public int launchIndex;//只有由TeamFightData中生成的事件数据才添加此属性
    public int xParam = int.MaxValue;
}
public class BattleEvents
{
    //数据结构描述：
    //events[key1][key2] 
    //key1代表是由哪个战斗事件产生的，
    //key2代表战斗日志列表在战斗数据中的下标
    //list代表战斗事件列表，同一次战斗事件产生的事件放在同一个list中。
    //同一次战斗事件，多次战斗，只计算第一次（战斗日志数组的第一个元素）的结果产生的事件
    //这样能尽量保证同一次战斗事件产生的所有战斗日志发生时能同时产生，针对战斗异步是多人异步的情况能有效降低迟钝感
    public Dictionary<int, Dictionary<SoldierId, List<int>>> events = new Dictionary<int, Dictionary<SoldierId, List<int>>>();
}
