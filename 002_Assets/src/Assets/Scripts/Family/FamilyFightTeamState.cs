/// <summary>
/// 家族战斗队伍状态, 与 FamilyTeamState 对应
/// </summary>
public enum FamilyFightTeamState
{
    Ready = 0,      // 报名中
    Process = 1,    // 战斗中
    Finished = 2,   // 战斗结束, 可领奖
}
