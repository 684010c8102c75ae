/// <summary>
/// 势力战类型: 一般(本服, game.factionHandler)与海外/世界(跨服, game.wfactionHandler).
/// 各文件写法不同的名字是同一个值:
/// FactionBattleType_Normal = Normal = commonFaction = commomFaction = Battle = EliteBattle (本服势力战,
/// 队伍Id为队长uid, 有运粮船); worldFaction 为跨服势力战(队伍Id为 "服务器_uid", 按房间进入).
/// </summary>
public enum FactionBattleType
{
    FactionBattleType_Normal = 0,
    Normal = FactionBattleType_Normal,
    commonFaction = FactionBattleType_Normal,
    commomFaction = FactionBattleType_Normal,
    Battle = FactionBattleType_Normal,
    EliteBattle = FactionBattleType_Normal,
    worldFaction = 1,
}
