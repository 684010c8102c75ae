// 玩家关系
public enum RelationshipType
{
    /// <summary>
    /// self is 0, colleague 1 and enemy 2, so the default value is self.
    /// </summary>
    self = 0,
    colleague,
    enemy,
}
