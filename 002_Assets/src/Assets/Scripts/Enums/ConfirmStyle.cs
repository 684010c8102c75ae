// 对话框按钮样式
public enum ConfirmStyle
{
    /// <summary>
    /// Values count from 0 in order: NoButton 0, Yes 1, YesNo 2.
    /// </summary>
    NoButton = 0,
    Yes,
    YesNo,
}
