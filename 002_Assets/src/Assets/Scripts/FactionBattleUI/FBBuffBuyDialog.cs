/*
 * Dialog for buying faction-battle buff points with YuanBao. Refresh resets the chosen count and
 * the labels. On first use only, it also wires the AdjustNumberControl so that +/- requests reach
 * AmountChangeHandler. That handler clamps each request to what the player can pay and to the
 * faction's remaining buff cap, then updates useCount and the labels. The confirm button raises
 * Event_OnClick.
 */
using UnityEngine;
using System;
using SLGSanGuo.UISpace;

/// <summary>
/// FB buff buy dialog.
/// </summary>
public class FBBuffBuyDialog : FixedDialog
{
	#region Variable
    /// <summary>
    /// 确定按钮按下回调，观察者模式  
    /// </summary>
    public Action Event_OnClick;
    /// <summary>
    /// The adjust number control.
    /// </summary>
	public AdjustNumberControl adjustNumberControl;
    /// <summary>
    /// 道具文本  
    /// </summary>
	public UILabel speedUpItemLabel;
    /// <summary>
    /// 数字文本  
    /// </summary>
    public UILabel numberLabel;

	private bool isInited;

    /// <summary>
    /// Number of buff points chosen; Refresh sets it to 1, or to 0 when a single buff is
    /// unaffordable.
    /// </summary>
    public int useCount = 1;

    AttackCityArmyItem currentAttackCityArmyItem;
    int currentBuff;
	#endregion

	#region InitAdjustNumberControl
    public void Refresh(int buff)
    {
        if (!isInited)
        {
            InitAdjustNumberControl();
            isInited = true;
        }

        // Starts at 1 if the player can pay for one buff, otherwise at 0.
        if (Player.YuanBao >= Constant.factionBuffPrice)
        {
            useCount = 1;
        }
        else
        {
            useCount = 0;
        }

        numberLabel.text = useCount.ToString();
        currentBuff = buff;
		// Buff values are tenths of a percent: currentBuff 30 and useCount 2 are shown as 3% +
		// 0.2%.
		contentLabel.text = string.Format("{0}: [00bb00]{1}%[-] + [00bb00]{2}%[-]", TextManager.GetText("fb_buy_buff_prompt"), currentBuff * 0.1f, useCount * 0.1f);
        // Shows the YuanBao left after paying for useCount buffs.
        speedUpItemLabel.text = (Player.YuanBao - Constant.factionBuffPrice*useCount).ToString();
    }

    /// <summary>
    /// 初始化加减控件
    /// </summary>
    private void InitAdjustNumberControl()
    {
        //输入的购买材料
        adjustNumberControl.inputList.Clear();
        adjustNumberControl.outputList.Clear();

		// Plain assignment replaces any existing handlers, so it has to come before the += of
		// AmountChangeHandler at the end of this method.
		adjustNumberControl.Event_Alert = (msg, obj) => 
        {
	
		};

		adjustNumberControl.Event_Transformed = (amount) => 
        {
	
		};

        AdjustUnit unitNumber = new AdjustUnit();
        unitNumber.unitObject = Player.YuanBao;
		unitNumber.getCurrentAmount = (obj) =>
		{
			return Player.YuanBao;
		};
		unitNumber.getLowerLimit = (obj) =>
		{
			return 0;
		};
		unitNumber.rate = 1;
		adjustNumberControl.inputList.Add(unitNumber);

        //输出的buff数量
        AdjustUnit heroStarUnit = new AdjustUnit();
        heroStarUnit.unitObject = useCount;
		heroStarUnit.getCurrentAmount = (obj) =>
		{
			return useCount;
		};
        heroStarUnit.getUpperLimit = (obj) =>
        {
            // Limits the output to the buff points the faction has not yet reached.
            return Constant.factionBuffTotal - UISystem.Instance.factionBattleUI.MyFactionBuff;
        };
		heroStarUnit.getLowerLimit = (obj) =>
		{
			return 0;
		};
		adjustNumberControl.outputList.Add(heroStarUnit);

        adjustNumberControl.Event_Transformed += AmountChangeHandler;
    }

    private void AmountChangeHandler(int amount)
    {
        // If the player can't pay for the new total, a request of more than one step is cut down
        // to what is still affordable, and a single step is dropped. For example, YuanBao 250,
        // price 100, useCount 1 and amount 5 give 250 - 600 < 0, so amount becomes (250 - 100) /
        // 100 = 1.
        if(Player.YuanBao-(useCount+amount)*Constant.factionBuffPrice<0)
        {
            if(amount>1)
            {
                amount = (Player.YuanBao - useCount * Constant.factionBuffPrice) / Constant.factionBuffPrice;
            }
            else
            {
                return;
            }
        }

        int offset = useCount + amount - 1;

        // The change is applied only while MyFactionBuff plus the new useCount stays at or below
        // factionBuffTotal. With a total of 10 and MyFactionBuff 8, going from 1 to 2 gives 8 + 1
        // = 9 < 10, so the change is applied.
        bool isOver = UISystem.Instance.factionBattleUI.MyFactionBuff + offset >= Constant.factionBuffTotal;
        if (!isOver)
        {
            useCount += amount;
            numberLabel.text = useCount.ToString();
            speedUpItemLabel.text = (Player.YuanBao - useCount * Constant.factionBuffPrice).ToString();
            contentLabel.text = string.Format("{0}: [00bb00]{1}%[-] + [00bb00]{2}%[-]", TextManager.GetText("fb_buy_buff_prompt"), currentBuff * 0.1f, useCount * 0.1f);
        }
    }

	#endregion

	#region FixedDialog override

	public override void YesButtonOnClick()
	{
		base.YesButtonOnClick();
	}

	#endregion
    public void OnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Does nothing when no listener is attached.
        if (Event_OnClick != null)
            Event_OnClick();
    }
}
