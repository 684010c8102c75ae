/*
 * Runs a modal dialog with title, content and yes/no labels, and passes the player's answer to one
 * stored callback. Callers fill it with SetContent and the button-text setters, register
 * callbacks, then call Show. Each button path hides the page through DoShow before it invokes a
 * callback. DoShow resets newInstanceCalled and Show(true) sets it, so a callback that reopens the
 * dialog marks a fresh use, and the closing path then keeps the new callbacks instead of clearing
 * them.
 */
using UnityEngine;

public class FixedDialog : BaseUI
{
    public UILabel titleLabel;
    public UILabel contentLabel;
    public UILabel yesButtonLabel;
    public UILabel noButtonLabel;

    protected System.Action<bool> confirmCallback = null;
    protected System.Action closeCallback = null;
    /// <summary>
    /// True only between a Show(true) and the next DoShow, so it tells the button handlers whether
    /// their callback reopened the dialog.
    /// </summary>
    protected bool newInstanceCalled = false;

    /// <summary>
    /// When false, CloseButtonOnClick does nothing, so only yes or no can dismiss the dialog.
    /// </summary>
    public bool anyTouchClose = true;

    public virtual void SetContent(string titleText, string contentText)
    {
        if (titleLabel != null)
        {
            titleLabel.text = titleText;
        }

        if (contentLabel != null)
        {
            contentLabel.text = contentText;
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
    public virtual void YesButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        DoShow(false);
        if (confirmCallback != null)
        {
            confirmCallback(true);
        }

        // If the callback called Show to reopen the dialog, newInstanceCalled is now true, and the
        // callbacks it registered survive.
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
        if (anyTouchClose)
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

    /// <summary>
    /// Acts only when the requested state differs from IsVisible; hiding this way drops both
    /// callbacks without calling them.
    /// </summary>
    public virtual void Show(bool active = true)
    {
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
    }

    /// <summary>
    /// Closing through the toggle counts as a No answer, so the confirm callback receives false.
    /// </summary>
    public virtual void ToggleShow()
    {
        if (IsVisible)
        {
            NoButtonOnClick();
        }
        else
        {
            Show();
        }
    }

    protected virtual void DoShow(bool active)
    {
        // Hiding the object named QuitDialog outside the EnterGame state reports a cancelled quit,
        // on every close path including Yes.
        if (!active && gameObject.name == "QuitDialog" && GameManager.GameState != GameManager.State.EnterGame)
        {
            GameStateReporter.ReportGameState(ReportedGameState.UserCancelQuitGame);
        }

        SetPageVisible(active);
        newInstanceCalled = false;
    }

    public void SetYesButtonText(string text)
    {
        if (yesButtonLabel == null) return;

        yesButtonLabel.text = text;

		// Names containing CostDialog keep their spacing. Otherwise a channel containing japan
		// gets 0; other text longer than two characters gets 3 and shorter text 20, so "OK" gets
		// 20 and "Confirm" gets 3.
		if (!gameObject.name.Contains("CostDialog"))
		{
			if (NetworkManager.GetChannelName().Contains("japan"))
			{
				yesButtonLabel.spacingX = 0;
			}
			else
			{
				if (yesButtonLabel.text.Length > 2)
				{
					yesButtonLabel.spacingX = 3;
				}
				else
				{
					yesButtonLabel.spacingX = 20;
				}
			}
		}
    }

    public void SetNoButtonText(string text)
    {
        if (noButtonLabel == null) return;

        noButtonLabel.text = text;

        if (!gameObject.name.Contains("CostDialog"))
		{
			if (NetworkManager.GetChannelName().Contains("japan"))
			{
				noButtonLabel.spacingX = 0;
			}
			else
			{
				if (noButtonLabel.text.Length > 2)
				{
					noButtonLabel.spacingX = 3;
				}
				else
				{
					noButtonLabel.spacingX = 20;
				}
			}
		}
    }

    protected virtual void ClearCallback()
    {
        confirmCallback = null;
        closeCallback = null;
    }
}
