/*
 * Auto dialog that also shows a diamond cost, with its own menu height, button height and button
 * position values.
 */
using UnityEngine;

public class ResourceCostDialog : AutoDialog
{
    public UILabel diamondCostLabel;

    protected override int MenuBgHeightParam
    {
        get { return 94; }
    }

    protected override int ButtonHeight
    {
        get { return 110; }
    }

    protected override int ButtonPositionParam
    {
        get { return 70; }
    }

    public override void SetContent(string titleText, string contentText)
    {
        // Overloads without a cost show 0.
        SetContent(titleText, contentText, 0, ConfirmStyle.Yes);
    }

    public override void SetContent(string titleText, string contentText, ConfirmStyle confirmStyle)
    {
        SetContent(titleText, contentText, 0, confirmStyle);
    }

    public virtual void SetContent(string titleText, string contentText, int cost, ConfirmStyle confirmStyle)
    {
        base.SetContent(titleText, contentText, confirmStyle);
        diamondCostLabel.text = cost.ToString();
    }

    void Start()
    {
        if (NetworkManager.GetChannelName().Contains("japan"))
        {
            // The yes label sits at y 17.4 on channels whose name contains japan and at 5.3
            // otherwise; both get height 50.
            yesButtonLabel.transform.localPosition = new Vector3(0,17.4f,0);
            yesButtonLabel.height = 50;
        }
        else
        {
            yesButtonLabel.transform.localPosition = new Vector3(0, 5.3f, 0);
            yesButtonLabel.height = 50;
        }

    }
}
