/*
 * Adds five numbered buttons to the save dialog, each identified by an integer on its Tag
 * component and reported to one callback. One id can be marked disabled, which grays its label and
 * ignores its clicks.
 */
using UnityEngine;

public class SaveDialog5Btn : SaveDialog
{
    public UILabel buttonLabel1;
    public UILabel buttonLabel2;
    public UILabel buttonLabel3;
    public UILabel buttonLabel4;
    public UILabel buttonLabel5;
    protected System.Action<int> btnCallback = null;

    /// <summary>
    /// -100 matches none of the button ids 1 to 5, so nothing is disabled; ClearCallback restores
    /// it.
    /// </summary>
    private int disableBtnId = -100;

    public void SetButton1Text(string text)
    {
        buttonLabel1.text = text;
    }

    public void SetButton2Text(string text)
    {
        buttonLabel2.text = text;
    }

    public void SetButton3Text(string text)
    {
        buttonLabel3.text = text;
    }

    public void SetButton4Text(string text)
    {
        buttonLabel4.text = text;
    }

    public void SetButton5Text(string text)
    {
        buttonLabel5.text = text;
    }

    public void SetButtonCallback(System.Action<int> callback)
    {
        btnCallback = callback;
    }

    public void ButtonCallback(GameObject button)
    {
        if (btnCallback != null)
        {
            int buttonInt = button.GetComponent<GOLib.Common.Tag>().intValue;
            // Clicks on the disabled id are dropped, as are all clicks when no callback is set.
            if (buttonInt != disableBtnId)
            {
                btnCallback(buttonInt);
            }
        }
    }

    protected override void ClearCallback()
    {
        // Closing through the base paths also resets the button callback and the disabled id.
        base.ClearCallback();
        btnCallback = null;
        disableBtnId = -100;
    }

    public void DisableButton(int buttonIndex)
    {
        disableBtnId = buttonIndex;
        // All labels are reset to green first, so disabling another button re-enables the previous
        // one. An id outside 1 to 5 leaves every label green but still blocks that tag value.
        buttonLabel1.color = Constant.green_font_color;
        buttonLabel2.color = Constant.green_font_color;
        buttonLabel3.color = Constant.green_font_color;
        buttonLabel4.color = Constant.green_font_color;
        buttonLabel5.color = Constant.green_font_color;
		switch (disableBtnId)
		{
		case 1:
            buttonLabel1.color = Color.gray;
			break;
		case 2:
            buttonLabel2.color = Color.gray;
			break;
		case 3:
            buttonLabel3.color = Color.gray;
			break;
		case 4:
            buttonLabel4.color = Color.gray;
			break;
		case 5:
            buttonLabel5.color = Color.gray;
			break;
		}
    }
}
