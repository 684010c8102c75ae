// 常驻图集
public enum StaticAtlasEnum
{
    /// <summary>
    /// Implicit values 0-8 with Main first; reordering the members changes every later number.
    /// </summary>
    Main = 0,
    MainGray,
    Battle,
    Person,
    PersonAnimation,
    Resource,
    StableUse,
    Task,
    VIP,
}
