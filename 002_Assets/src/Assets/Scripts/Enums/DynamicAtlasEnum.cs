// 动态图集 (the name is the atlas bundle name)
public enum DynamicAtlasEnum
{
    Login = 0,
    City,
    Building,
    Activity,
    AttackCity,
    Faction,
    Family,
    WorldMap,
    LessUsed,
}
