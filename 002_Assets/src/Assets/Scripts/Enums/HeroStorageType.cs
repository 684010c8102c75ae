// 武将所在容器类型
public enum HeroStorageType
{
    /// <summary>
    /// Implicit values 0-8; FamilyFightTeamHeroStorage reports familyFightTeam, which is 8.
    /// </summary>
    heroGroup = 0,
    building,
    training,
    altar,
    invadeSoldier,
    attackCityPreparedSoldier,
    attackCityDispatchedSoldier,
    familyTeam,
    familyFightTeam,
}
