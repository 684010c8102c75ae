/*
 * Drives a reusable pop-up: SetContent fills the title and body, picks which buttons show from the
 * ConfirmStyle, resets the button captions and recomputes the layout, and Show toggles visibility.
 * Each button handler hides the dialog first, then calls its callback, then clears callbacks
 * unless that callback opened the dialog again, which newInstanceCalled detects. Subclasses can
 * change the layout constants and extend DoShow, ClearCallback and AdjustLayout.
 */
using UnityEngine;

/// <summary>
/// 通用对话框：标题、内容、小蝉表情、确定/取消按钮，按内容自动调整背景高度。
/// 确定 → confirmCallback(true)，取消 → confirmCallback(false)，关闭（点任意处/关闭按钮）→ closeCallback。
/// </summary>
public class AutoDialog : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel contentLabel;
    public UILabel yesButtonLabel;
    public UILabel noButtonLabel;
    public GameObject yesButton;
    public GameObject noButton;
    public UISprite speakerSprite;
    public UISprite menuBg;

    /// <summary>
    /// 点击任意处（关闭按钮）是否关闭对话框
    /// </summary>
    public bool anyTouchClose = true;

    protected System.Action<bool> confirmCallback = null;
    protected System.Action closeCallback = null;

    /// <summary>
    /// 回调里又一次弹出了本对话框（新的回调不能被清掉）
    /// </summary>
    protected bool newInstanceCalled = false;

    /// <summary>
    /// 按钮行数（无按钮时为 0）
    /// </summary>
    protected int buttonRowNumber = 1;

    protected ConfirmStyle mConfirmStyle = ConfirmStyle.Yes;

    /// <summary>
    /// Set only by DoShow. IsVisible also needs the GameObject to be active, so deactivating it
    /// elsewhere reads as hidden.
    /// </summary>
    private bool mShowing = false;

    #region Layout params

    protected virtual int TitleBgHeightParam
    {
        get { return 60; }
    }

    protected virtual int MenuBgHeightParam
    {
        get { return 80; }
    }

    protected virtual int ButtonHeight
    {
        get { return 90; }
    }

    protected virtual int ButtonPositionParam
    {
        get { return 60; }
    }

    #endregion

    public virtual bool IsVisible
    {
        get
        {
            return mShowing && gameObject.activeSelf;
        }
    }

    protected virtual void Awake()
    {
        // 场景里的对话框一开始是隐藏的
        if (!mShowing)
        {
            gameObject.SetActive(false);
        }
    }

    #region Content

    public virtual void SetContent(string titleText, string contentText)
    {
        SetContent(titleText, contentText, ConfirmStyle.Yes);
    }

    public virtual void SetContent(string titleText, string contentText, ConfirmStyle confirmStyle)
    {
        mConfirmStyle = confirmStyle;
        if (titleLabel != null)
        {
            titleLabel.text = titleText ?? string.Empty;
        }
        if (contentLabel != null)
        {
            contentLabel.text = contentText ?? string.Empty;
        }
        if (yesButton != null)
        {
            yesButton.SetActive(confirmStyle != ConfirmStyle.NoButton);
        }
        if (noButton != null)
        {
            noButton.SetActive(confirmStyle == ConfirmStyle.YesNo);
        }
        // 每次换内容都恢复默认按钮文字，调用者需要时再 SetYesButtonText/SetNoButtonText
        if (yesButtonLabel != null)
        {
            yesButtonLabel.text = LocalizationTool.GetText("confirm");
        }
        if (noButtonLabel != null)
        {
            noButtonLabel.text = LocalizationTool.GetText("cancel");
        }
        // A row count of 0 with NoButton removes ButtonHeight from the background height in
        // AdjustLayout.
        buttonRowNumber = confirmStyle == ConfirmStyle.NoButton ? 0 : 1;
        AdjustLayout();
    }

    public void SetYesButtonText(string text)
    {
        if (yesButtonLabel != null)
        {
            yesButtonLabel.text = text;
        }
    }

    public void SetNoButtonText(string text)
    {
        if (noButtonLabel != null)
        {
            noButtonLabel.text = text;
        }
    }

    public void SetConfirmCallback(System.Action<bool> callback)
    {
        confirmCallback = callback;
    }

    public void SetCloseCallback(System.Action callback)
    {
        closeCallback = callback;
    }

    /// <summary>
    /// 小蝉的表情，auto 时随机选一种
    /// </summary>
    public void SetSpeakerStyle(XiaoChanStyle style)
    {
        if (speakerSprite == null)
        {
            return;
        }
        if (style == XiaoChanStyle.auto)
        {
            // Random.Range with int bounds excludes the max, so it yields 0 or 1, each about half
            // the time.
            style = Random.Range(0, 2) == 0 ? XiaoChanStyle.normal : XiaoChanStyle.naughty;
        }
        speakerSprite.spriteName = "xiaochan_" + style.ToString();
    }

    /// <summary>
    /// 背景高度 = 标题 + 内容 + 按钮行；按钮放在背景底部，内容放在标题和按钮之间
    /// </summary>
    protected virtual void AdjustLayout()
    {
        if (menuBg == null || titleLabel == null || contentLabel == null)
        {
            return;
        }
        // With the defaults, a 40-high title, 100-high content and one button row give 60 + 40 +
        // 100 + 80 + 90 = 370. The buttons then sit at -185 + 60 + 45 = -80, using integer
        // halving, so an odd height such as 371 also halves to 185.
        menuBg.height = TitleBgHeightParam + titleLabel.height + contentLabel.height + MenuBgHeightParam + ButtonHeight * buttonRowNumber;
        float buttonY = -menuBg.height / 2 + ButtonPositionParam + ButtonHeight / 2;
        foreach (GameObject button in new GameObject[] { yesButton, noButton })
        {
            if (button != null)
            {
                Vector3 position = button.transform.localPosition;
                position.y = buttonY;
                button.transform.localPosition = position;
            }
        }
        // Runs after menuBg.height is set, because ContentLabelPos reads it.
        contentLabel.transform.localPosition = ContentLabelPos();
    }

    protected virtual Vector3 ContentLabelPos()
    {
        Vector3 position = contentLabel.transform.localPosition;
        // With the numbers above, (185 - 40 - 30) - (185 - 105) = 35, and integer division gives y
        // = 17. With no button row the height is 280, so y = ((140 - 70) - 140) / 2 = -35.
        position.y = ((menuBg.height / 2 - titleLabel.height - TitleBgHeightParam / 2) -
            (menuBg.height / 2 - (ButtonHeight / 2 + ButtonPositionParam) * buttonRowNumber)) / 2;
        return position;
    }

    #endregion

    #region Show / Hide

    public void Show(bool active = true)
    {
        // DoShow is called only on a real change; hiding clears callbacks. Showing, even when
        // already visible, sets newInstanceCalled, so a button handler that is still running keeps
        // the callbacks just set for the new showing.
        if (IsVisible != active)
        {
            DoShow(active);
            if (!active)
            {
                ClearCallback();
            }
            else
            {
                newInstanceCalled = true;
            }
        }
        else if (active)
        {
            newInstanceCalled = true;
        }
    }

    public void ToggleShow()
    {
        if (IsVisible)
        {
            // Closing through the toggle counts as a No: it plays the click sound and calls
            // confirmCallback(false).
            NoButtonOnClick();
        }
        else
        {
            Show(true);
        }
    }

    protected virtual void DoShow(bool active)
    {
        mShowing = active;
        gameObject.SetActive(active);
        newInstanceCalled = false;
    }

    protected virtual void ClearCallback()
    {
        confirmCallback = null;
        closeCallback = null;
    }

    #endregion

    #region Button handlers

    public virtual void YesButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Hiding before the callback lets the callback call Show(true) again: IsVisible is then
        // false, so DoShow runs and newInstanceCalled becomes true.
        DoShow(false);
        if (confirmCallback != null)
        {
            confirmCallback(true);
        }
        // If the callback reopened the dialog with new callbacks, clearing here would erase them,
        // so they are kept.
        if (!newInstanceCalled)
        {
            ClearCallback();
        }
    }

    public virtual void NoButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        DoShow(false);
        if (confirmCallback != null)
        {
            confirmCallback(false);
        }
        if (!newInstanceCalled)
        {
            ClearCallback();
        }
    }

    public virtual void CloseButtonOnClick()
    {
        // Ignored when anyTouchClose is false or the dialog is already hidden; no click sound
        // plays and confirmCallback is not called.
        if (anyTouchClose && IsVisible)
        {
            DoShow(false);
            if (closeCallback != null)
            {
                closeCallback();
            }
            if (!newInstanceCalled)
            {
                ClearCallback();
            }
        }
    }

    #endregion
}
