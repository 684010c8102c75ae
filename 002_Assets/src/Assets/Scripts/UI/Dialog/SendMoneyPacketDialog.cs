/*
 * Lets the player pick one of three fixed amounts for a money packet: 100, 1000 or 10000. It keeps
 * the chosen amount and highlights the matching toggle-style button. The choice survives hiding
 * and reshowing the dialog; only the first time the dialog becomes visible is it set back to 100.
 * Start moves the yes/no button labels down by 4 units when the channel name contains "japan", and
 * centres them otherwise.
 */
using UnityEngine;

public class SendMoneyPacketDialog : FixedDialog
{

    public UIButtonStateEx send100YuanBaoButton;
    public UIButtonStateEx send1000YuanBaoButton;
    public UIButtonStateEx send10000YuanBaoButton;


    /// <summary>
    /// Callers read this after the player confirms; it is 100 until a button is clicked.
    /// </summary>
    public int SendYuanBaoAmount
    {
        get
        {
            return mSendYuanBaoAmount;
        }
    }

    /// <summary>
    /// The first visible SetPageVisible clears this, so later opens keep the last selection.
    /// </summary>
    private bool isFirstOpen = true;

    private int mSendYuanBaoAmount = 100;
	
	public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		base.SetPageVisible (visible, popStackCount, changeVisibleCount);
		if(visible && isFirstOpen)
		{
			isFirstOpen = false;
			Send100YuanBaoOnClick();
		}
	}

    /// <summary>
    /// Each of the three click handlers sets its amount, presses its own button and releases the
    /// other two, so one button is pressed at a time.
    /// </summary>
    public void Send100YuanBaoOnClick()
    {
        mSendYuanBaoAmount = 100;
        send100YuanBaoButton.Press = true;
        send1000YuanBaoButton.Press = false;
        send10000YuanBaoButton.Press = false;
    }

    public void Send1000YuanBaoOnClick()
    {
        mSendYuanBaoAmount = 1000;
        send100YuanBaoButton.Press = false;
        send1000YuanBaoButton.Press = true;
        send10000YuanBaoButton.Press = false;
    }

    public void Send10000YuanBaoOnClick()
    {
        mSendYuanBaoAmount = 10000;
        send100YuanBaoButton.Press = false;
        send1000YuanBaoButton.Press = false;
        send10000YuanBaoButton.Press = true;
    }

    void Start()
    {
        if (NetworkManager.GetChannelName().Contains("japan"))
        {
            yesButtonLabel.transform.localPosition = new Vector3(0, -4, 0);
            noButtonLabel.transform.localPosition = new Vector3(0, -4, 0);
        }
        else
        {
            yesButtonLabel.transform.localPosition = new Vector3(0, 0, 0);
            noButtonLabel.transform.localPosition = new Vector3(0, 0, 0);
        }
    }
}
