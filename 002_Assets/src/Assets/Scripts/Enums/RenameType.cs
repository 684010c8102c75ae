// 改名类型
public enum RenameType
{
    /// <summary>
    /// NewName is 0 and City is 1, so a RenameType field that is never assigned defaults to
    /// NewName.
    /// </summary>
    NewName = 0,
    City,
}
