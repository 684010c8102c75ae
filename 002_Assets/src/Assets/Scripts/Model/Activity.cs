using System.Collections.Generic;

/// <summary>
/// 活动数据: 各活动奖励的状态, 每日数据, 以及需要重新向服务器获取的活动.
/// </summary>
public static class Activity
{
    /// <summary>
    /// 活动中一个奖励的状态.
    /// </summary>
    public class RewardStatus
    {
        public ActivityState state;
    }

    /// <summary>
    /// 活动ID → 各奖励(ActivityItem.ItemId为下标)的状态.
    /// </summary>
    public static Dictionary<ActivityId, List<RewardStatus>> ActivityStatus = new Dictionary<ActivityId, List<RewardStatus>>();

    public static int YBCut;
    public static bool DailyTaskBoxRecv;
    /// <summary>
    /// 吃包子: 0 未开放, 1 可领取, 2 已领取.
    /// </summary>
    public static int EatBaoZiState;

    private static HashSet<int> dirtyActivityIds = new HashSet<int>();

    /// <summary>
    /// 标记活动数据已变化(需要重新获取).
    /// </summary>
    public static void SetDataDirty(int activityId, bool dirty)
    {
        if (dirty)
        { dirtyActivityIds.Add(activityId); }
        else
        { dirtyActivityIds.Remove(activityId); }
    }

    public static bool IsDataDirty(int activityId)
    {
        return dirtyActivityIds.Contains(activityId);
    }
}
