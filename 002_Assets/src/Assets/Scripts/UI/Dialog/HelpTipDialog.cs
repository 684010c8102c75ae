/*
 * Tip dialog with only a title and text; Start hides both yes and no buttons.
 */
using UnityEngine;

public class HelpTipDialog : AutoDialog
{
    void Start ()
    {
        yesButton.SetActive(false);
        noButton.SetActive(false);
    }

    public void SetContent(string titleText, string contentText)
    {
        titleLabel.text = titleText;
        contentLabel.text = contentText;
    }
}
