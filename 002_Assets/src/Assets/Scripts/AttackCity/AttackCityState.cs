/// <summary>
/// 攻城阶段(服务器 siegePhaseChanged / getPhase 的 phase)
/// </summary>
public enum AttackCityState
{
    NotOpen = 0,                // 攻城未开放
    Free = NotOpen,             // 空闲, 没有攻城战(同 NotOpen)
    DeclareAndSendArmy = 1,     // 宣战与出兵
    PreWar = 2,                 // 战前准备
    InWar = 3,                  // 交战中
    Result = 4,                 // 结算
}
