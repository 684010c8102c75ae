/// <summary>
/// Adjust number control.
/// </summary>
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Invoked directly (no null check) by Transform and StopButtonResponse, so a handler must be
/// attached before any button event arrives.
/// </summary>
public class AdjustNumberControl : MonoBehaviour {
	#region .:::Member::.
	
	#region Const
	/// <summary>
	/// Seconds a button must stay held before repeating starts, counted down with
	/// RealTime.deltaTime. A release before it runs out counts as a single tap.
	/// </summary>
	private const float AUTO_CHANGE_BEGIN_TIME = 0.4f;
	/// <summary>
	/// Default seconds between repeated steps while held. StopButtonResponse restores it, and
	/// UpgradeAutoChangeInterval shortens it during a long hold.
	/// </summary>
	private const float AUTO_CHANGE_INTERVAL = 0.07f;
	#endregion
	
	#region ALertMsg
	/// <summary>
	/// Receives an alert code plus context: the blocking unit's unitObject, the step value, or
	/// null. It is called on every Transform outcome and every release.
	/// </summary>
	public Action<AlertMsg,object> Event_Alert;
	#endregion
	
	/// <summary>
	/// On a positive Transform these units are drained and outputList units are filled, and a
	/// negative Transform swaps the roles. Each unit supplies getCurrentAmount and rate, and may
	/// supply getLowerLimit and getUpperLimit.
	/// </summary>
	public List<AdjustUnit> inputList=new List<AdjustUnit>();
	public List<AdjustUnit> outputList=new List<AdjustUnit>();
	
	/// <summary>
	/// Gets the final clamped amount, signed: positive moves input to output, negative moves it
	/// back. Called without a null check.
	/// </summary>
	public Action<int> Event_Transformed;
	
	/// <summary>
	/// Gets or sets the value of "AdjustNumber".
	/// </summary>
	#region PublicProp_AdjustNumber
	private int adjustNumber=1;
	/// <summary>
	/// The label refreshes only when the value actually changes. The Max and Min handlers write the
	/// field directly so the label keeps showing the user's step.
	/// </summary>
	public int AdjustNumber{
		set{
			bool isChange=(adjustNumber==value)?false:true;
			adjustNumber=value;
			if(isChange==true){UpdateAdjustNumber();}
		}
		get{
			return adjustNumber;
		}
	}
	#endregion
	
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="AdjustNumberControl"/> is enable.
	/// </summary>
	#region AdjustNumberEnable
	public bool isAutoChangeAdjustNumberEnable=false;//set at prefab.
	#endregion
	
	/// <summary>
	/// Gets or sets a value indicating whether IsIntervalChangeEnable is enable.
	/// </summary>
	#region AutoChangeIntervalEnable
	public bool isAutoChangeIntervalEnable=false;//set at prefab.
	#endregion
	
	/// <summary>
	/// Gets or sets a value indicating whether IsReversible is enable.
	/// </summary>
	#region Reversible
	private bool isReversible=true;
	
	public bool IsReversible{
		set{
			isReversible=value;
		}
		get{
			return isReversible;
		}
	}
	#endregion
	
	/// <summary>
	/// Gets or sets the adjust number label.
	/// </summary>
	#region AdjustNumberLabel
	public UILabel adjustNumberLabel;//set at prefab.
	#endregion

	#region UpgradeCounter
	/// <summary>
	/// Both counters start at -1, so the first hold needs one extra step before an upgrade. They
	/// reset to 0 on each release and count only successful transforms.
	/// </summary>
	private int upgradeCounterForAdjustNumber=-1;
	private int upgradeCounterForInterval=-1;
	#endregion
	
	#region AutoChangeData
	/// <summary>
	/// Step captured at press time and written back on release, so step upgrades made during a long
	/// hold do not persist.
	/// </summary>
	private int adjustNumberBeforeChange;
	/// <summary>
	/// Positive while a press is waiting to become a hold. The release handlers test &gt;0 to tell
	/// a tap from a hold that already started repeating.
	/// </summary>
	private float autoChangeBeginTimer;
	private float autoChangeIntervalTimer;
	private float autoChangeInterval;
	
	private bool isIncreaseButtonPressed;
	private bool isDecreaseButtonPressed;
	#endregion
	
	/// <summary>
	/// True only for the duration of the Transform call made by the Max and Min buttons, so limit
	/// alerts use their Max* variants.
	/// </summary>
	private bool isMaxOperation;

	#region ActionFrameUpdate
	/// <summary>
	/// Per-frame multicast delegate. The hold logic adds and removes the timer methods. Awake seeds
	/// it with an empty lambda so removing every timer never leaves it null.
	/// </summary>
	private Action actionFrameUpdate;
	#endregion
	
	#region ScrollViewCooperation
	private UIScrollView scrollView;
	private bool isScrollDragStart;
	private bool isScrolled;
	#endregion
	#endregion	
	#region .:::Method::.
	void Awake(){
		autoChangeBeginTimer=-1F;
		autoChangeIntervalTimer=-1F;
		autoChangeInterval=AUTO_CHANGE_INTERVAL;
		
		actionFrameUpdate=()=>{/*nothing special*/};
	}
	void Start () {
		// While the parent scroll view is dragging, a pending hold is cancelled. isScrolled also
		// stays set, so releasing the button after a drag does not count as a tap.
		scrollView=GetComponentInParent<UIScrollView>();
		if(scrollView!=null){
			scrollView.onDragStarted+=()=>{
				isScrollDragStart=true;
				isScrolled=true;
			};
			scrollView.onDragFinished+=()=>{
				isScrollDragStart=false;
			};
		}
		// The setter skips the refresh when the value is unchanged, so the initial value must be
		// pushed to the label explicitly.
		UpdateAdjustNumber();
	}
	
	// Update is called once per frame
	void Update () {
		actionFrameUpdate();
	}
	/// <summary>
	/// Cycles the step with wraparound: 1 → 10 → 100 → 1000 → 1.
	/// </summary>
	public void AdjustNumberOnClick(){
		UpgradeAdjustNumber(true);
	}
	public void IncreaseButtonOnClick(){
		Transform(true);
	}
	public void DecreaseButtonOnClick(){
		Transform(false);
	}
	/// <summary>
	/// A press does not change amounts by itself. It records the step to restore and arms the hold
	/// timer. The actual change comes from either the release (tap) or the timer (hold).
	/// </summary>
	public void IncreaseButtonOnPress(){
		isIncreaseButtonPressed=true;
		isDecreaseButtonPressed=false;
		
		isScrolled=false;
		isScrollDragStart=false;
		
		adjustNumberBeforeChange=AdjustNumber;
		
		BeginAutoChangeBeginTimer();
	}
	public void DecreaseButtonOnPress(){
		isIncreaseButtonPressed=false;
		isDecreaseButtonPressed=true;
		
		isScrolled=false;
		isScrollDragStart=false;
		
		adjustNumberBeforeChange=AdjustNumber;
		
		BeginAutoChangeBeginTimer();
	}
	public void IncreaseButtonOnRelease(){
		// A step is applied here only if the hold timer has not yet expired and no scroll happened
		// since the press. A hold already applied its steps through the timers.
		if(autoChangeBeginTimer>0F&&isScrolled==false){
			IncreaseButtonOnClick();
		}
		StopButtonResponse();
	}
	public void DecreaseButtonOnRelease(){
		if(autoChangeBeginTimer>0F&&isScrolled==false){
			DecreaseButtonOnClick();
		}
		StopButtonResponse();
	}
	/// <summary>
	/// Removing a delegate that is not subscribed is harmless, so this is safe to run in any state.
	/// Both counters return to 0, the interval to its default, and the step to its pre-press value.
	/// </summary>
	public void StopButtonResponse(){
		//Stop increase or decrease.
		isIncreaseButtonPressed=false;
		isDecreaseButtonPressed=false;
		//Stop timer.
		actionFrameUpdate-=RenewAutoChangeBeginTimer;
		actionFrameUpdate-=RenewAutoChangeIntervalTimer;
		//reset change interval.
		upgradeCounterForAdjustNumber=0;
		upgradeCounterForInterval=0;
		autoChangeInterval=AUTO_CHANGE_INTERVAL;
		//reset change amount.
		AdjustNumber=adjustNumberBeforeChange;
		//Show Alert
		Event_Alert(AlertMsg.AdjustNumberResumed,adjustNumberBeforeChange);
	}
	/// <summary>
	/// int.MaxValue as the step makes Transform clamp to the largest amount all limits allow.
	/// Example: input at 37, lower limit 0, rate 2 gives (37-0)/2 = 18 moved in one click.
	/// </summary>
	public void MaxButtonOnClick(){
		int pureAmount=adjustNumber;
		
		adjustNumber=int.MaxValue;
		isMaxOperation=true;
		Transform(true);
		isMaxOperation=false;
		
		adjustNumber=pureAmount;
	}
	/// <summary>
	/// Same as MaxButtonOnClick but in the reverse direction. It is still refused when IsReversible
	/// is false.
	/// </summary>
	public void MinButtonOnClick(){
		int pureAmount=adjustNumber;
		adjustNumber=int.MaxValue;
		isMaxOperation=true;
		Transform(false);
		isMaxOperation=false;
		
		adjustNumber=pureAmount;
	}
	#region .:::Private::.
	#region Transform
	/// <summary>
	/// Not armed while a scroll drag is in progress, so pressing during a drag never starts
	/// repeating.
	/// </summary>
	private void BeginAutoChangeBeginTimer(){
		if(isScrollDragStart){return;}
		autoChangeBeginTimer=AUTO_CHANGE_BEGIN_TIME;
		actionFrameUpdate+=RenewAutoChangeBeginTimer;
	}
	/// <summary>
	/// A drag starting mid-countdown unsubscribes the timer without stepping. Otherwise, once the
	/// countdown drops below zero, the first automatic step runs and this countdown removes itself.
	/// </summary>
	private void RenewAutoChangeBeginTimer(){
		if(isScrollDragStart==true){
			actionFrameUpdate-=RenewAutoChangeBeginTimer;
			return;
		}
		autoChangeBeginTimer-=RealTime.deltaTime;
		if(autoChangeBeginTimer<0F){
			BeginAutoChange();
			actionFrameUpdate-=RenewAutoChangeBeginTimer;
		}
	}
	/// <summary>
	/// Steps only when exactly one button is flagged. Setting the interval timer to -1 makes the
	/// next frame step again at once, so repeating starts with two steps on consecutive frames.
	/// </summary>
	private void BeginAutoChange(){
		bool  isBeginAutoChange=false;
		if(isIncreaseButtonPressed==true&&isDecreaseButtonPressed==false){
			isBeginAutoChange=true;
			Transform(true);
		}else if(isIncreaseButtonPressed==false&&isDecreaseButtonPressed==true){
			isBeginAutoChange=true;
			Transform(false);
		}
		if(isBeginAutoChange==true){
			autoChangeIntervalTimer=-1F;
			actionFrameUpdate+=RenewAutoChangeIntervalTimer;
		}
	}
	/// <summary>
	/// On each expiry the timer reloads from autoChangeInterval before stepping. At 0.07 s this
	/// gives about 14 steps per second; after the interval upgrade it is about 43.
	/// </summary>
	private void RenewAutoChangeIntervalTimer(){
		autoChangeIntervalTimer-=RealTime.deltaTime;
		if(autoChangeIntervalTimer<0F){
			autoChangeIntervalTimer=autoChangeInterval;
			
			if(isIncreaseButtonPressed==true&&isDecreaseButtonPressed==false){
				Transform(true);
			}else if(isIncreaseButtonPressed==false&&isDecreaseButtonPressed==true){
				Transform(false);
			}
		}	
	}
	
	/// <summary>
	/// Clamps the step to the smallest of: each source unit's (current - lower limit) / rate and
	/// each bounded destination unit's (upper - current) / rate, using integer division. Example:
	/// step 10, source current 25, lower 5, rate 3 → 6. A destination at 96 of 100 with rate 1 then
	/// cuts it to 4.
	/// </summary>
	private void Transform(bool isPositive=true){
		AlertMsg alertMsg=AlertMsg.OK;
		
		// Backward moves are refused outright when the control is not reversible, even for the Min
		// button.
		if((isReversible==false)&&(isPositive==false)){
			alertMsg=AlertMsg.NotReversibleAndBreak;
			Event_Alert(alertMsg,null);
			return;
		}
		
		List<AdjustUnit> inputAdjustUnitList;
		List<AdjustUnit> outputAdjustUnitList;
		if(isPositive==true){//input interchange output.
			inputAdjustUnitList=inputList;
			outputAdjustUnitList=outputList;
			
		}else{
			inputAdjustUnitList=outputList;
			outputAdjustUnitList=inputList;
		}
		
		int willTransformAmount=AdjustNumber;
		
		//Lower Limit Check.
		for(int i=0;i<inputAdjustUnitList.Count;++i){
			int lowerLimit=0;
			if(inputAdjustUnitList[i].getLowerLimit!=null){
				lowerLimit=inputAdjustUnitList[i].getLowerLimit(inputAdjustUnitList[i].unitObject);
			}
			// Integer division truncates, so a unit with less than one rate's worth available
			// yields 0 and the whole transform is abandoned with a DoNothing alert.
			if(willTransformAmount>((inputAdjustUnitList[i].getCurrentAmount(inputAdjustUnitList[i].unitObject)-lowerLimit)/inputAdjustUnitList[i].rate)){
				willTransformAmount=(inputAdjustUnitList[i].getCurrentAmount(inputAdjustUnitList[i].unitObject)-lowerLimit)/inputAdjustUnitList[i].rate;
				if(willTransformAmount<=0){
					if(isPositive==true){
						if(isMaxOperation==true){
							alertMsg=AlertMsg.MaxInputReachLowerLimitAndDoNothing;
						}else{
							alertMsg=AlertMsg.InputReachLowerLimitAndDoNothing;
						}
					}else{
						if(isMaxOperation==true){
							alertMsg=AlertMsg.MaxOutputReachLowerLimitAndDoNothing;
						}else{
							alertMsg=AlertMsg.OutputReachLowerLimitAndDoNothing;
						}
					}
					Event_Alert(alertMsg,inputAdjustUnitList[i].unitObject);
					return;
				}
					// A partial clamp only records the alert and keeps checking. If several units
					// clamp, the last one's alert is the one reported.
					if(isPositive==true){
							alertMsg=AlertMsg.InputReachLowerLimitButTransformed;
					}else{
							alertMsg=AlertMsg.OutputReachLowerLimitButTransformed;
					}
			}
		}
		//Upper Limit Check.
		for(int i=0;i<outputAdjustUnitList.Count;++i){
			// A destination unit without getUpperLimit is treated as unbounded and never clamps.
			if(outputAdjustUnitList[i].getUpperLimit!=null){
				bool isUpperLimitReached=false;
				if(willTransformAmount>((outputAdjustUnitList[i].getUpperLimit(outputAdjustUnitList[i].unitObject)-outputAdjustUnitList[i].getCurrentAmount(outputAdjustUnitList[i].unitObject))/outputAdjustUnitList[i].rate)){
					willTransformAmount=(outputAdjustUnitList[i].getUpperLimit(outputAdjustUnitList[i].unitObject)-outputAdjustUnitList[i].getCurrentAmount(outputAdjustUnitList[i].unitObject))/outputAdjustUnitList[i].rate;
					isUpperLimitReached=true;
				}
				
				if(willTransformAmount<=0){
					if(isPositive==true){
						if(isMaxOperation==true){
							alertMsg=AlertMsg.MaxOutputReachUpperLimitAndDoNothing;
						}else{
							alertMsg=AlertMsg.OutputReachUpperLimitAndDoNothing;
						}
					}else{
						if(isMaxOperation==true){
							alertMsg=AlertMsg.MaxInputReachUpperLimitAndDoNothing;
						}else{
							alertMsg=AlertMsg.InputReachUpperLimitAndDoNothing;
						}
					}
					Event_Alert(alertMsg,outputAdjustUnitList[i].unitObject);
					return;
				}
				if(isUpperLimitReached==true){
					if(isPositive==true){
							alertMsg=AlertMsg.OutputReachUpperLimitButTransformed;
					}else{
							alertMsg=AlertMsg.InputReachUpperLimitButTransformed;
					}
				}
				
			}
		}
		
		
		//Transform
		if(isPositive==false){willTransformAmount=-willTransformAmount;}
		// Negating here lets a single Event_Transformed handler serve both directions.
		Event_Transformed(willTransformAmount);//It's a common interface.
		Event_Alert(alertMsg,null);
		// Only successful transforms advance the upgrade counters. Early returns above leave them
		// untouched.
		RenewUpgradeCounter();
		
	}
	/// <summary>
	/// From 0, the 99th successful step multiplies the step by ten without wrapping, and the 21st
	/// step switches to the fast interval. Max and Min clicks also count, but only a release resets
	/// the counters.
	/// </summary>
	private void RenewUpgradeCounter(){
		if(isAutoChangeAdjustNumberEnable==true){
			++upgradeCounterForAdjustNumber;
			if(upgradeCounterForAdjustNumber>98){
				upgradeCounterForAdjustNumber=0;
				UpgradeAdjustNumber(false);
			}
		}
		if(isAutoChangeIntervalEnable==true){
			++upgradeCounterForInterval;
			if(upgradeCounterForInterval>20){
				upgradeCounterForInterval=0;
				UpgradeAutoChangeInterval();
			}
		}
	}
	#endregion
	
	#region Labels
	private void UpdateAdjustNumber(){
		if(adjustNumberLabel==null){return;}
		// The label shows the step prefixed with ±, e.g. "±100".
		adjustNumberLabel.text="±"+AdjustNumber.ToString();
	}
	#endregion
	
	#region Upgrade
	/// <summary>
	/// Below 1000 the step is multiplied by 10 and announced, e.g. 999 becomes 9990. At 1000 or
	/// more it wraps to 1 only when isLoop is true; otherwise it stays unchanged and no alert is
	/// sent.
	/// </summary>
	private void UpgradeAdjustNumber(bool isLoop){
		int addin_changeNumber=AdjustNumber;
		if(addin_changeNumber<1000){
			addin_changeNumber*=10;
			Event_Alert(AlertMsg.AdjustNumberUpgraded,addin_changeNumber);
		}else{
			if(isLoop==true){
				addin_changeNumber=1;
				Event_Alert(AlertMsg.AdjustNumberUpgraded,addin_changeNumber);
			}
		}
		AdjustNumber=addin_changeNumber;
	
	}
	/// <summary>
	/// One third of the default 0.07 s. It stays in effect until a release restores the default.
	/// </summary>
	private void UpgradeAutoChangeInterval(){
		autoChangeInterval=0.023333333F;
	}
	#endregion
	#endregion
	#endregion

}
