/*
 * Extends the dialog with an optional icon and an owned-count line for a Resource. Every overload
 * ends in the four-argument SetContent, which sets the icon and the extra area before the base
 * content and layout. ShowAdjustContent arms the extra area, and the DoShow override disarms it
 * and drops the Resource on hide, so it lasts for a single showing.
 */
using UnityEngine;

/// <summary>
/// 描述对话框：在通用对话框上加一个图标（资源、工人、建筑、道具、士兵），
/// 使用道具时还可显示调整内容（当前拥有数量）。
/// </summary>
public class DescDialog : AutoDialog
{
    public UISprite iconSprite;

    /// <summary>
    /// 使用道具时显示的调整内容
    /// </summary>
    public GameObject adjustContent;
    public UILabel adjustCountLabel;

    protected Resource mResource = null;

    private bool mNeedAdjustContent = false;

    public override void SetContent(string titleText, string messageText, ConfirmStyle confirmStyle)
    {
        SetContent(string.Empty, titleText, messageText, confirmStyle);
    }

    public virtual void SetContent(string spriteName, string titleText, string messageText, ConfirmStyle confirmStyle)
    {
        if (iconSprite != null)
        {
            // An empty sprite name hides the icon, so the three-argument overload shows no icon.
            iconSprite.gameObject.SetActive(!string.IsNullOrEmpty(spriteName));
            iconSprite.spriteName = spriteName;
        }
        if (adjustContent != null)
        {
            adjustContent.SetActive(mNeedAdjustContent);
        }
        base.SetContent(titleText, messageText, confirmStyle);
    }

    public virtual void SetContent(Resource resource, string spriteName, string titleText, string messageText, ConfirmStyle confirmStyle)
    {
        mResource = resource;
        SetContent(spriteName, titleText, messageText, confirmStyle);
        // The count line is filled only when ShowAdjustContent was called first and a resource is
        // given; otherwise the label keeps its earlier text.
        if (mNeedAdjustContent && adjustCountLabel != null && resource != null)
        {
            adjustCountLabel.text = string.Format(LocalizationTool.GetText("current_own_"), resource.ResourceCount);
        }
    }

    /// <summary>
    /// 下一次显示时带上调整内容，关闭后恢复
    /// </summary>
    public void ShowAdjustContent()
    {
        mNeedAdjustContent = true;
        if (adjustContent != null)
        {
            adjustContent.SetActive(true);
        }
    }

    protected override void DoShow(bool active)
    {
        base.DoShow(active);
        if (!active)
        {
            mNeedAdjustContent = false;
            mResource = null;
            if (adjustContent != null)
            {
                adjustContent.SetActive(false);
            }
        }
    }
}
