// 商店类型
public enum MarketType
{
    /// <summary>
    /// Normal is 0 and Medal is 1, so a default value means Normal.
    /// </summary>
    Normal = 0,
    Medal,
}
