// 常驻字体 (the name is the font bundle name)
public enum StaticFontEnum
{
    FZL2JW = 0,
    LTCHJ,
    LTHJ,
}
