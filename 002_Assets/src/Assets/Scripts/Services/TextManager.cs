/// <summary>
/// 文本管理（与 LocalizationTool 同一张文本表）
/// </summary>
public static class TextManager
{
    public static string GetText(string key)
    {
        return LocalizationTool.GetText(key);
    }
}
