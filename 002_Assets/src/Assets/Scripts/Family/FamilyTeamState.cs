/// <summary>
/// 家族探索队伍状态(服务器 groupData 的 status)
/// </summary>
public enum FamilyTeamState
{
    Ready = 0,      // 组队中, 可加入
    Process = 1,    // 探索中
    Finished = 2,   // 探索结束, 可领奖
}
