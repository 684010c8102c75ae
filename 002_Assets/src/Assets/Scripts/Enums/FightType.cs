// 战斗回合类型
public enum FightType
{
    /// <summary>
    /// Implicit values 0-3 follow the order they are written here.
    /// </summary>
    SoldierToSoldier = 0,
    SoldierToHero,
    HeroToSoldier,
    HeroToHero,
}
