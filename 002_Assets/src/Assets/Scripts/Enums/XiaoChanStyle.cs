// 对话框小蝉表情
public enum XiaoChanStyle
{
    /// <summary>
    /// normal is 0, auto 1, bad 2 and naughty 3, so the default value is normal.
    /// </summary>
    normal = 0,
    auto,
    bad,
    naughty,
}
