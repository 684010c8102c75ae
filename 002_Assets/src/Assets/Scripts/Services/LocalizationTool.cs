/*
 * Looks up display text by key from the text table. An empty key gives an empty string. A missing
 * entry or null text logs a warning and returns the key itself.
 */
using SLGSanGuo.DataClass;

/// <summary>
/// 本地化文本：从文本表 (TextDatas) 取文本，找不到时返回 key 本身
/// </summary>
public static class LocalizationTool
{
    public const string MissingKeyWarning = "LocalizationTool: no text for key ";

    public static string GetText(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }
        TextData data = DataManager.GetTextData(key);
        if (data == null || data.text == null)
        {
            UnityEngine.Debug.LogWarning(MissingKeyWarning + key);
            return key;
        }
        return data.text;
    }

    public static bool HasKey(string key)
    {
        // Checks only that an entry exists for the key.
        return !string.IsNullOrEmpty(key) && DataManager.GetTextData(key) != null;
    }
}
