/*
 * Base for counted groups of people. It stores a count, an unlock flag, food use per person and a
 * hungry count set from server sync. It raises events when the count is set or the group unlocks.
 */
using System;

/// <summary>
/// 人口基类: 工人(Worker), 兵种(Soldier)与武将共有的数量, 解锁状态和粮食消耗.
/// </summary>
public class Population
{
    public Action<Population> Event_PopulationCountChanged;
    public Action Event_PopulationCountChanged_NoParameter;
    public Action<Population> Event_Unlock;

    private int populationCount;
    private bool unlocked;
    private int consumeFoodSingleCount;
    private int hungeryPopulationCount;

    /// <summary>
    /// 人口数量. 改变时触发Event_PopulationCountChanged.
    /// </summary>
    public virtual int PopulationCount
    {
        get { return populationCount; }
        set
        {
            // Unlike the unlock flag, every set raises both count events, even when the value is
            // unchanged.
            populationCount = value;
            if (Event_PopulationCountChanged != null)
            { Event_PopulationCountChanged(this); }
            if (Event_PopulationCountChanged_NoParameter != null)
            { Event_PopulationCountChanged_NoParameter(); }
        }
    }

    /// <summary>
    /// 解锁状态. 由未解锁变为解锁时触发Event_Unlock.
    /// </summary>
    public bool Unlocked
    {
        get { return unlocked; }
        set
        {
            bool oldUnlocked = unlocked;
            unlocked = value;
            // Only a false-to-true change raises Event_Unlock; relocking is silent.
            if (unlocked && !oldUnlocked && Event_Unlock != null)
            { Event_Unlock(this); }
        }
    }

    /// <summary>
    /// 每个人口每分钟消耗的粮食.
    /// </summary>
    public int ConsumeFoodSingleCount
    {
        get { return consumeFoodSingleCount; }
        set { consumeFoodSingleCount = value; }
    }

    /// <summary>
    /// 缺粮(饥饿)的人口数, 来自服务器同步(resourceSync的worker[].hungry).
    /// </summary>
    public int HungeryPopulationCount
    {
        get { return hungeryPopulationCount; }
        set { hungeryPopulationCount = value; }
    }

    /// <summary>
    /// 有效人口: 不饥饿的人口数.
    /// </summary>
    public int ValidCount
    {
        get
        {
            // Hungry people are not counted: 10 with 3 hungry gives 7, and 10 with 12 hungry
            // clamps to 0 instead of -2. It reads through the virtual PropertyCount property, so
            // subclass overrides apply.
            int value = PopulationCount - hungeryPopulationCount;
            return value < 0 ? 0 : value;
        }
    }
}
