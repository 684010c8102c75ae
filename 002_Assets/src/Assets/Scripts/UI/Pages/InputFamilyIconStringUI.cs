/*
 * Lets the player type one character to use as a family icon, with a live preview. Every input
 * change calls RefreshPreview, which draws the text icon with the outline selected in familyUI.
 * Opening the page loads familyUI's current string. Confirm writes the string and the text-icon id
 * back to familyUI and closes this page and headIconChoosingUI.
 */
using UnityEngine;

/// <summary>
/// 输入军团旗号文字: 选中文字图标(999999)时输入一个字作军团图标, 预览后交给 FamilyUI
/// </summary>
public class InputFamilyIconStringUI : BaseUI
{
    #region 字段
    /// <summary>
    /// 文字图标的图标id
    /// </summary>
    public const int FAMILY_ICON_STRING_ID = 999999;

    public UIInput iconStringInput;
    public FamilyIconContent familyIconContent;
    #endregion

    #region 方法
    void Start()
    {
        UISystem.Instance.inputFamilyIconStringUI = this;
        pageGameObject.SetActive(false);
        // The preview updates on every edit, not only on confirm.
        EventDelegate.Add(iconStringInput.onChange, RefreshPreview);
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            iconStringInput.value = UISystem.Instance.familyUI.SelectedFamilyIconString;
            RefreshPreview();
        }
    }

    /// <summary>
    /// 只取第一个字
    /// </summary>
    string IconString
    {
        get
        {
            string text = iconStringInput.value == null ? string.Empty : iconStringInput.value.Trim();
            // "  abc " trims to "abc" and yields "a". An empty or blank input yields "".
            return text.Length > 1 ? text.Substring(0, 1) : text;
        }
    }

    void RefreshPreview()
    {
        familyIconContent.Reset(FAMILY_ICON_STRING_ID, UISystem.Instance.familyUI.SelectedFamilyIconOutlineId, IconString);
    }
    #endregion

    #region 回调函数
    public void ButtonConfirmOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        string iconString = IconString;
        // Blank input shows a prompt and leaves familyUI unchanged.
        if (string.IsNullOrEmpty(iconString))
        {
            UISystem.ShowDialog(LocalizationTool.GetText("input_family_icon_string"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty);
            return;
        }
        UISystem.Instance.familyUI.SelectedFamilyIconString = iconString;
        UISystem.Instance.familyUI.SelectedFamilyIconId = FAMILY_ICON_STRING_ID;
        SetPageVisible(false);
        // Also hides headIconChoosingUI, so one confirm closes both pages.
        UISystem.Instance.headIconChoosingUI.SetPageVisible(false);
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }
    #endregion
}
