/// <summary>
/// 任务统计类型 (TaskWatcherCreator.CreateTaskWatcher 的 pTargetType)
/// </summary>
public static class TaskStatisticsTag
{
    /// <summary>名将（精英武将）数量</summary>
    public const int LEVEL_A_Hero = 2;
    /// <summary>王朝阶级（城市等级）</summary>
    public const int COURT_LEVEL = 6;
    /// <summary>武将数量</summary>
    public const int LEVEL_B_Hero = 102;
}
