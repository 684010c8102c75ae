/// <summary>
/// 势力战中自己部队的状态(服务器 mine.troopState)
/// </summary>
public enum FactionTroopState
{
    None = 0,           // 未参加势力战
    NoJoin = 1,         // 已报名, 未加入队伍
    NoTroop = 2,        // 没有部队
    NoJoinTroop = 3,    // 有部队, 未加入队伍
    InMyTroop = 4,      // 在自己的队伍中
    NotArrive = 5,      // 尚未到达战场
    Moving = 6,         // 行军中
    AtSite = 7,         // 驻扎在据点
    TroopDead = 8,      // 部队阵亡
}
