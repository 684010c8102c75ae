/*
 * Layout variant of the auto dialog whose title and content arguments are localization keys,
 * looked up before display.
 */
using UnityEngine;

public class ThreeDaysDiscountDialog : AutoDialog
{
    protected override int TitleBgHeightParam
    {
        get { return 62; }
    }

    protected override int ButtonPositionParam
    {
        get { return 58; }
    }

    public override void SetContent(string titleText, string contentText)
    {
        // The two-argument form uses the Yes confirm style.
        base.SetContent(LocalizationTool.GetText(titleText), LocalizationTool.GetText(contentText), ConfirmStyle.Yes);
    }

    public override void SetContent(string titleText, string contentText, ConfirmStyle confirmStyle)
    {
        base.SetContent(LocalizationTool.GetText(titleText), LocalizationTool.GetText(contentText), confirmStyle);
    }

    public virtual void SetContent(string titleText, string contentText, int cost, ConfirmStyle confirmStyle)
    {
        base.SetContent(LocalizationTool.GetText(titleText), LocalizationTool.GetText(contentText), confirmStyle);
    }
}
