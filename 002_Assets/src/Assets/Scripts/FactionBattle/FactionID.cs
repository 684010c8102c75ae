/// <summary>
/// 势力战阵营(服务器 faction / myFaction: 1, 2)
/// </summary>
public enum FactionID
{
    None = 0,
    Faction1 = 1,
    Faction2 = 2,
}
