// Stand-in for NGUI's Localization: the key → text table UILocalize reads.
using System.Collections.Generic;

public static class Localization
{
    static Dictionary<string, string> mDictionary = new Dictionary<string, string>();
    static string mLanguage = "";

    public static string language { get { return mLanguage; } }

    /// <summary>
    /// Load a language's table (the place of NGUI's Localization.txt).
    /// </summary>
    public static void Set(string languageName, Dictionary<string, string> dictionary)
    {
        mLanguage = languageName;
        mDictionary = dictionary ?? new Dictionary<string, string>();
    }

    /// <summary>
    /// The localized text of a key; the key itself when the table does not have it (as NGUI).
    /// </summary>
    public static string Get(string key)
    {
        string val;
        if (key != null && mDictionary.TryGetValue(key, out val)) return val;
        return key;
    }
}
