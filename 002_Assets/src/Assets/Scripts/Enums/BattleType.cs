// 战斗类型
public enum BattleType
{
    /// <summary>
    /// PK is 0, and the others count up to Tutorial at 6.
    /// </summary>
    PK = 0,
    Invade,
    AttackRobber,
    PreAttackCity,
    AttackCity,
    FamilyFightTeam,
    Tutorial,
}
