/*
 * Layout variant of the auto dialog whose title is always the localized pet_halo text, whatever
 * title the caller passes.
 */
using UnityEngine;

public class PetHaloDialog : AutoDialog {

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
        // The two-argument form always uses the Yes confirm style.
        base.SetContent(LocalizationTool.GetText("pet_halo"), contentText, ConfirmStyle.Yes);
    }

    public override void SetContent(string titleText, string contentText, ConfirmStyle confirmStyle)
    {
        base.SetContent(LocalizationTool.GetText("pet_halo"), contentText, confirmStyle);
    }

    /// <summary>
    /// Overload for callers that have no title to pass.
    /// </summary>
    public virtual void SetContent(string contentText, ConfirmStyle confirmStyle)
    {
        base.SetContent(LocalizationTool.GetText("pet_halo"), contentText, confirmStyle);
    }
}
