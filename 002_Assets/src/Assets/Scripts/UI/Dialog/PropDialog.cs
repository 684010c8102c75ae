/*
 * Fixed dialog whose content setter forwards to the base unchanged.
 */
using UnityEngine;

public class PropDialog : FixedDialog
{
    public override void SetContent(string titleText, string contentText)
    {
        base.SetContent(titleText, contentText);
    }
}
