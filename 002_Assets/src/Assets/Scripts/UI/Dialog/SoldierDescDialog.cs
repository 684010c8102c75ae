/*
 * Description dialog that adds hp, attack and defence labels and moves the content label to make
 * room for them.
 */
using UnityEngine;

public class SoldierDescDialog : DescDialog
{
    public UILabel hpLabel;
    public UILabel attackLabel;
    public UILabel defenceLabel;

    protected virtual int PropertyPadding
    {
        get
        {
            // Gap around the stat rows; ContentLabelPos counts it twice.
            return 20;
        }
    }

    protected override int MenuBgHeightParam
    {
        get { return 158; }
    }

    public override void SetContent(string titleText, string messageText)
    {
        // Overloads without stats show zeros.
        SetContent(string.Empty, 0, 0, 0, 0, titleText, messageText, ConfirmStyle.Yes);
    }

    public override void SetContent(string titleText, string messageText, ConfirmStyle confirmStyle)
    {
        SetContent(string.Empty, 0, 0, 0, 0, titleText, messageText, confirmStyle);
    }

    public override void SetContent(string spriteName, string titleText, string messageText, ConfirmStyle confirmStyle)
    {
        SetContent(spriteName, 0, 0, 0, 0, titleText, messageText, confirmStyle);
    }

    public virtual void SetContent(string spriteName, int hp, int attack, int defence, int speed, string titleText, string messageText, ConfirmStyle confirmStyle)
    {
        hpLabel.text = hp.ToString();
        attackLabel.text = attack.ToString();
        defenceLabel.text = defence.ToString();

        base.SetContent(spriteName, titleText, messageText, confirmStyle);
    }

    protected override Vector3 ContentLabelPos()
    {
        Vector3 position = contentLabel.transform.localPosition;
        // Centers the label at (a − b)/2. Here a is how far the title's bottom lies above the
        // background's center, and b is how far below the center the stat rows begin. For example,
        // height 400, title 40, title param 60, button 100, position 50, one row and label 30 give
        // a = 200−40−30 = 130, b = 200−100−40−60 = 0 and y = 65.
        position.y = ((menuBg.height / 2 - titleLabel.height - TitleBgHeightParam / 2) - 
            (menuBg.height / 2 - (ButtonHeight/2 + ButtonPositionParam) * buttonRowNumber - PropertyPadding*2- hpLabel.height*2)) / 2;
        return position;
    }
}
