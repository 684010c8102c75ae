/// <summary>
/// UI 音效名
/// </summary>
public static class sfxClipName
{
    /// <summary>
    /// Every constant's value is exactly its own name, so a clip is found under that name, and a
    /// new sound needs a matching constant.
    /// </summary>
    public const string sfx_battle1_1 = "sfx_battle1_1";
    public const string sfx_building = "sfx_building";
    public const string sfx_button_press = "sfx_button_press";
    public const string sfx_drop_1 = "sfx_drop_1";
    public const string sfx_gain_hero = "sfx_gain_hero";
    public const string sfx_gain_nothing = "sfx_gain_nothing";
    public const string sfx_gain_resource = "sfx_gain_resource";
    public const string sfx_levelup = "sfx_levelup";
    public const string sfx_levelup_city = "sfx_levelup_city";
    public const string sfx_number_change = "sfx_number_change";
    public const string sfx_page_1 = "sfx_page_1";
    public const string sfx_resource_collect = "sfx_resource_collect";
    public const string sfx_score_rise = "sfx_score_rise";
    public const string sfx_soldier_confirm = "sfx_soldier_confirm";
    /// <summary>
    /// Numeric suffixes such as _1 in sfx_tax_1 or sfx_page_1 are part of the clip name, not an
    /// index.
    /// </summary>
    public const string sfx_tax_1 = "sfx_tax_1";
    public const string sfx_worker_confirm = "sfx_worker_confirm";
}
