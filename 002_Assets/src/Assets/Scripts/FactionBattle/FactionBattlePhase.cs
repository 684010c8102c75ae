/// <summary>
/// 势力战阶段(服务器 phase / factionPhaseChange), 文本键 fb_phase_{值}
/// </summary>
public enum FactionBattlePhase
{
    Join = 0,       // 报名
    Operate = 1,    // 行军部署
    Fight = 2,      // 战斗
    Rest = 3,       // 休战(夜晚)
    Reward = 4,     // 领奖
}
