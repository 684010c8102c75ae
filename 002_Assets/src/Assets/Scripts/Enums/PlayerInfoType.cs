// 玩家信息页类型
public enum PlayerInfoType
{
    /// <summary>
    /// mine is 0, family 1, familyEnemy 2 and subCity 3, following declaration order.
    /// </summary>
    mine = 0,
    family,
    familyEnemy,
    subCity,
}
