/// <summary>
/// 国战地图地形图片名
/// </summary>
public static class TerrainName
{
    /// <summary>
    /// Values repeat the field names exactly, with mixed case and underscores included; changing a
    /// string changes the image name that is used, while renaming only the field does not.
    /// </summary>
    public const string T_River = "T_River";
    public const string T_Road = "T_Road";
    /// <summary>
    /// The 2 variants are separate names with their own strings, and nothing here links them to the
    /// plain road names.
    /// </summary>
    public const string T_Road2 = "T_Road2";
    public const string cornerRoad = "cornerRoad";
    public const string cornerRoad2 = "cornerRoad2";
    public const string crossRiver = "crossRiver";
    public const string crossRoad = "crossRoad";
    public const string crossRoad2 = "crossRoad2";
    public const string farm = "farm";
    public const string horizontalFerryCrossing = "horizontalFerryCrossing";
    public const string horizontal_straight_River = "horizontal_straight_River";
    public const string horizontal_straight_Road = "horizontal_straight_Road";
    public const string horizontal_straight_Road2 = "horizontal_straight_Road2";
    public const string left_inner_CornerRiver = "left_inner_CornerRiver";
    public const string verticalFerryCrossing = "verticalFerryCrossing";
    public const string vertical_straight_River = "vertical_straight_River";
    public const string vertical_straight_Road = "vertical_straight_Road";
    public const string vertical_straight_Road2 = "vertical_straight_Road2";
}
