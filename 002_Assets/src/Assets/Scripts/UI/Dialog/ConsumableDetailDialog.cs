/// <summary>
/// 工坊消耗品的说明对话框，可带一个确认回调（如碎片合成）
/// </summary>
public class ConsumableDetailDialog : DescDialog
{
    public void SetContent(Resource resource, string spriteName, string titleText, string messageText, ConfirmStyle confirmStyle, System.Action<bool> confirmCallback)
    {
        // The base content is set first, then the callback that receives the yes/no choice is
        // attached.
        SetContent(resource, spriteName, titleText, messageText, confirmStyle);
        SetConfirmCallback(confirmCallback);
    }
}
