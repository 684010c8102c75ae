using SLGSanGuo.DataClass;

/// <summary>
/// 本地化文本：从文本表 (TextDatas) 取文本，找不到时返回 key 本身
/// </summary>
public static class LocalizationTool
{
    public static string GetText(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }
        TextData data = DataManager.GetTextData(key);
        return data != null && data.text != null ? data.text : key;
    }

    public static bool HasKey(string key)
    {
        return !string.IsNullOrEmpty(key) && DataManager.GetTextData(key) != null;
    }
}
