/// <summary>
/// 兽核喂养类型. FamilyPetDetailPage 用 growth/halo, PetFeedDialog 用 Level 判断"喂养升级",
/// 所以 Level 与 growth 是同一个值(成长/升级), 其余都是光环.
/// </summary>
public enum PetFeedType
{
    growth = 0,
    Level = growth,
    halo = 1,
}
