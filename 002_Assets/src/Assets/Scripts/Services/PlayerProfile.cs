/*
 * Saves and loads local settings through PlayerPrefs under fixed string keys. Every save goes
 * through SaveInt or SaveString, which write the value and then call PlayerPrefs.Save at once.
 * Bools are stored as 1 or 0, and each loader returns a default when its key is absent.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// 本地存档（PlayerPrefs）
/// </summary>
public static class PlayerProfile
{
    private const string KEY_ENTER_GAME_DATE = "EnterGameDate";
    private const string KEY_ARMY_ADJUST_FACTOR = "ArmyAdjustFactor";
    private const string KEY_CRAZY_COLLECT_PROGRESS = "CrazyCollectProgress";
    private const string KEY_GRAPHIC_QUALITY = "GraphicQuality";
    private const string KEY_GRAPHIC_SUNSHINE = "GraphicSunShine";
    private const string KEY_GRAPHIC_PM = "GraphicPM";
    private const string KEY_PET_ID_SHOWED = "PetIdShowed";
    private const string KEY_MUSIC_MUTE = "MusicMute";
    private const string KEY_SOUND_MUTE = "SoundMute";
    /// <summary>
    /// Prefix only; the tip key is appended, e.g. shop becomes OnceHelpTip_shop.
    /// </summary>
    private const string KEY_ONCE_HELP_TIP = "OnceHelpTip_";

    #region 进入游戏日期
    public static void SaveEnterGameDate(DateTime date)
    {
        // The round-trip format with invariant culture keeps the date's kind and makes the text
        // independent of the device locale.
        SaveString(KEY_ENTER_GAME_DATE, date.ToString("o", CultureInfo.InvariantCulture));
    }

    /// <summary>上次进入游戏的时间，没有记录时是现在</summary>
    public static DateTime LoadEnterGameDate()
    {
        DateTime date;
        string text = PlayerPrefs.GetString(KEY_ENTER_GAME_DATE, string.Empty);
        // RoundtripKind restores the stored kind; an absent or unreadable value falls back to the
        // current time.
        if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
        {
            return date;
        }
        return DateTime.Now;
    }
    #endregion

    #region 数值
    public static void SaveArmyAdjustFactor(int factor) { SaveInt(KEY_ARMY_ADJUST_FACTOR, factor); }
    /// <summary>兵力调整步长，默认 1</summary>
    public static int LoadArmyAdjustFactor() { return PlayerPrefs.GetInt(KEY_ARMY_ADJUST_FACTOR, 1); }

    public static void SaveCrazyCollectProgress(int progress) { SaveInt(KEY_CRAZY_COLLECT_PROGRESS, progress); }
    public static int LoadCrazyCollectProgress() { return PlayerPrefs.GetInt(KEY_CRAZY_COLLECT_PROGRESS, 0); }

    public static void SavePetIdShowed(int petId) { SaveInt(KEY_PET_ID_SHOWED, petId); }
    public static int LoadPetIdShowed() { return PlayerPrefs.GetInt(KEY_PET_ID_SHOWED, 0); }
    #endregion

    #region 设置
    public static void SaveGraphicQuality(bool enhanced) { SaveBool(KEY_GRAPHIC_QUALITY, enhanced); }

    public static void SaveGraphicSunShine(bool enabled) { SaveBool(KEY_GRAPHIC_SUNSHINE, enabled); }
    public static bool LoadGraphicSunShine() { return LoadBool(KEY_GRAPHIC_SUNSHINE, false); }

    public static void SaveGraphicPM(bool enabled) { SaveBool(KEY_GRAPHIC_PM, enabled); }
    public static bool LoadGraphicPM() { return LoadBool(KEY_GRAPHIC_PM, false); }

    public static void SaveMusicMute(bool mute) { SaveBool(KEY_MUSIC_MUTE, mute); }
    public static bool LoadMusicMute() { return LoadBool(KEY_MUSIC_MUTE, false); }

    public static void SaveSoundMute(bool mute) { SaveBool(KEY_SOUND_MUTE, mute); }
    public static bool LoadSoundMute() { return LoadBool(KEY_SOUND_MUTE, false); }

    /// <summary>一次性帮助提示是否已显示过</summary>
    public static void SaveOnceHelpTipState(string key, bool showed) { SaveBool(KEY_ONCE_HELP_TIP + key, showed); }
    /// <summary>
    /// A tip that was never saved reads false, meaning not yet shown.
    /// </summary>
    public static bool LoadOnceHelpTipState(string key) { return LoadBool(KEY_ONCE_HELP_TIP + key, false); }
    #endregion

    #region 内部
    private static void SaveInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        // Saved immediately so the value survives a crash or forced quit before Unity saves on
        // exit.
        PlayerPrefs.Save();
    }

    private static void SaveString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }

    private static void SaveBool(string key, bool value)
    {
        // Stored as an int because PlayerPrefs has no bool type.
        SaveInt(key, value ? 1 : 0);
    }

    private static bool LoadBool(string key, bool defaultValue)
    {
        // Any nonzero int reads as true, and the default is converted to 1 or 0 the same way.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
    }
    #endregion
}
