/// <summary>
/// 家族战斗进度条上成员头像的状态(FamilyFightTeamProgressThumb.SetState)
/// </summary>
public enum FamilyFightTeamProgressThumbState
{
    progress = 0,   // 战斗中
    finish = 1,     // 已通过
    die = 2,        // 阵亡
}
