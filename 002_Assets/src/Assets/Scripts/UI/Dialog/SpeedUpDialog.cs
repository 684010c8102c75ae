/*
 * Lets the player choose how many movement-acceleration props to spend on one marching army.
 * Refresh binds the dialog to an AttackCityArmyItem, wires up the AdjustNumberControl on first
 * use, and shows the arrival time and how many props would remain. As the control reports steps,
 * AmountChangeHandler changes useCount and the labels. OnClick raises Event_OnClick so an owner
 * can act on the choice.
 */
using UnityEngine;
using System;

public class SpeedUpDialog : FixedDialog
{
    public int useCount = 1;
    public Action Event_OnClick;
	public AdjustNumberControl adjustNumberControl;
	public UILabel speedUpItemLabel;
    public UILabel numberLabel;
	private bool isInited;
	
	private AttackCityArmyItem currentAttackCityArmyItem;

	/// <summary>
	/// Starts at 1 prop when any are owned, else 0. The content label shows the arrival time for
	/// one prop even when useCount is 0.
	/// </summary>
	public void Refresh(AttackCityArmyItem item){

		if (!isInited)
		{
			InitAdjustNumberControl();
			isInited = true;
		}
		if (GameSystem.Props[PropId.MovingAccelerationProp].PropCount > 0)
		{
			useCount = 1;
		}
		else
		{
			useCount = 0;
		}
		numberLabel.text = useCount.ToString();

		currentAttackCityArmyItem = item;

		bool isAtOnce;
		
		contentLabel.text = 
			currentAttackCityArmyItem.ExpectArriveTime(1,out isAtOnce);

		speedUpItemLabel.text = 
			(GameSystem.Props[PropId.MovingAccelerationProp].PropCount - useCount).ToString();
	}
	
	#region initialization
	
	/// <summary>
	/// The input side is the prop stock with a floor of 0. The output side is useCount, limited to
	/// between 0 and the current prop count. Event_Transformed gets an empty handler first so the
	/// later += adds AmountChangeHandler to a non-null delegate.
	/// </summary>
	private void InitAdjustNumberControl()
	{
		adjustNumberControl.inputList.Clear();
		adjustNumberControl.outputList.Clear();
        adjustNumberControl.Event_Alert = (AlertMsg msg, object obj) => { };
		adjustNumberControl.Event_Transformed = ((int amount) => { });
		
		AdjustUnit inputUnit = new AdjustUnit();
		inputUnit.unitObject = GameSystem.Props[PropId.MovingAccelerationProp];
		inputUnit.getCurrentAmount = ((obj) => { return ((Prop)obj).PropCount; });
		
		inputUnit.getLowerLimit = ((obj) => { return 0; });
		
		inputUnit.rate = 1;
		
		adjustNumberControl.inputList.Add(inputUnit);
		
		AdjustUnit outputUnit = new AdjustUnit();
		outputUnit.unitObject = useCount;
		
		outputUnit.getCurrentAmount = ((obj) => { return useCount; });
		
		outputUnit.getUpperLimit = ((obj) => { return  GameSystem.Props[PropId.MovingAccelerationProp].PropCount; });
		
		outputUnit.getLowerLimit = ((obj) => { return 0; });
		
		adjustNumberControl.outputList.Add(outputUnit);
		
		adjustNumberControl.Event_Transformed += AmountChangeHandler;
	}
	
	#endregion
	
	/// <summary>
	/// A step applies only if props are owned and the new count stays at 1 or more. It checks
	/// whether one prop fewer than the new total would already make the army arrive at once; if so,
	/// the extra prop is refused. Example: useCount 2 and amount +1 checks ExpectArriveTime(2); if
	/// that is not immediate, useCount becomes 3.
	/// </summary>
	private void AmountChangeHandler(int  amount)
	{
		if (GameSystem.Props[PropId.MovingAccelerationProp].PropCount > 0 && useCount + amount >= 1)
		{
			bool isExpectAtonce;
			
			currentAttackCityArmyItem.ExpectArriveTime(useCount + amount - 1,out isExpectAtonce);
			
			if (isExpectAtonce == false)	
			{
				useCount += amount;
				numberLabel.text = useCount.ToString();

						speedUpItemLabel.text = 
							(GameSystem.Props[PropId.MovingAccelerationProp].PropCount-useCount).ToString();

				contentLabel.text = 
					currentAttackCityArmyItem.ExpectArriveTime(useCount,out isExpectAtonce);
			}
		}
	}

    public override void YesButtonOnClick()
    {
        base.YesButtonOnClick();
        
    }

    /// <summary>
    /// Plays the click sound, then invokes Event_OnClick if anything is subscribed.
    /// </summary>
    public void OnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (Event_OnClick != null)
        {
            Event_OnClick();
        }
    }
}
