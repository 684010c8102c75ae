// 武将排序
public enum SortType
{
    /// <summary>
    /// ByAll is 0, followed by one value each for force, leadership and wisdom.
    /// </summary>
    ByAll = 0,
    ByForce,
    ByLeadership,
    ByWisdom,
}
