/*
 * One worker type's row: icon, name and assigned workers against the building's limit, with an
 * AdjustNumberControl that moves people between the civilian pool and this worker. Assigning
 * Worker swaps the population, unlock and building-limit subscriptions, which only redraw the
 * count, and rebuilds the control. A change from the control goes to populationUI, may advance a
 * dispatch tutorial step, notifies Event_WorkerInDecreaseBtnOnClick and plays a sound; an alert
 * that the input hit its lower limit opens a dialog that can jump to the worker's building.
 */
using UnityEngine;
using System;

public class WorkerItem : MonoBehaviour {
	
	public System.Action<bool> Event_WorkerInDecreaseBtnOnClick;
	public UISprite workerSprite;
	public UILabel workerNameLabel;
	public UILabel workerNumberLabel;
	
	public UIEventTrigger workerEventTrigger;
	
	public AdjustNumberControl adjustNumberControl;
	
	const float PRESSED_START_TIME = 0.3f;
	const float COUNT_INVERVAL = 0.07f;
	
	private WorkerId workerId;
	
	public WorkerId WorkerId
	{
		get { return workerId;}
		set {
			workerId = value;
		}
	}
	
	private bool choosed;
	public bool Choosed
	{
		get { return choosed; }
		set 
		{ 
			choosed = value;
			
			// 放大缩小显示部分。
			if(value == true)
			{
				// Enlarges the chosen item to 1.2 and restores scale 1 when unchosen.
				this.transform.localScale = Vector3.one * 1.2f;
			}
			else if(value == false)
			{
				this.transform.localScale = Vector3.one;
			}
		}
	}
	
	public Worker Worker
	{
		get 
		{
			return worker;
		}
		set
		{
			if(worker != null)
			{
				worker.Event_PopulationCountChanged -= PopulationCountChanged;
				worker.Event_Unlock -= WorkerUnlock;
				if(worker.Building != null)
				{
					worker.Building.Event_WorkerLimitChanged -= WorkerLimitChanged;
				}
			}
			
			worker = value;
			// The new value is dereferenced with no null check, so it and its Building must be
			// set.
			worker.Event_PopulationCountChanged += PopulationCountChanged;
			worker.Event_Unlock += WorkerUnlock;
			worker.Building.Event_WorkerLimitChanged += WorkerLimitChanged;

			InitAdjustNumberControl();
		}
	}
	
	private Worker worker;

	
	public void UpdateInfo()
	{
		workerSprite.spriteName = worker.SpriteNameText;
		workerSprite.MakePixelPerfect();
		
		
		workerNameLabel.text = worker.NameText;
		
		RefreshWorkerNumber();
	}
	
	private Worker confirmWorker;
	/// <summary>
	/// The dialog result is ignored; it returns to the main page and centres the building list on
	/// confirmWorker's building, so AlertMsgHandler must have set confirmWorker first.
	/// </summary>
	private void ConfirmJumpToWorkerBuilding(bool result)
	{
		UISystem.PopPageStopAt(UISystem.Instance.mainUI);
		UISystem.Instance.buildingUI.SetPageVisible(true, 0, 0);
		UISystem.Instance.buildingUI.CenterOnBuildingItem(confirmWorker.Building);
	}
	
	public void Update()
	{
	}
	
	public void WorkerLimitChanged(Building building)
	{
		RefreshWorkerNumber();
	}
	
	public void PopulationCountChanged(Population population)
	{
		RefreshWorkerNumber();
	}
	
	public void WorkerUnlock(Population population)
	{
		RefreshWorkerNumber();
	}
	
	
	public void RefreshWorkerNumber()
	{
		workerNumberLabel.text = string.Format("{0}/{1}", this.Worker.PopulationCount, this.Worker.Building.WorkerLimit);
	}
	
	public void InitAdjustNumberControl()
	{
		adjustNumberControl.inputList.Clear();
		adjustNumberControl.outputList.Clear();
		// Assigning rather than adding replaces every earlier handler, so reassigning Worker
		// leaves none of the previous handlers attached.
		adjustNumberControl.Event_Alert = (AlertMsg msg, object obj) =>
		{
			// nothing.
		};
		adjustNumberControl.Event_Transformed = (int amount) =>
		{
			// nothing.
		};

		if(this.Worker != null)
		{
			// The civilian pool is the input, never below 0; this worker is the output, kept
			// between 0 and its building's WorkerLimit.
			AdjustUnit civilian = new AdjustUnit();
			civilian.unitObject = GameSystem.Workers[WorkerId.Civilian];
			civilian.getCurrentAmount = (obj) => {return (obj as Worker).PopulationCount;};
			civilian.getLowerLimit = (obj) => {return 0;};
			
			adjustNumberControl.inputList.Add(civilian);

			AdjustUnit unit = new AdjustUnit();
			unit.unitObject = this.Worker;
			unit.getCurrentAmount = (obj) => {return (obj as Worker).PopulationCount;};
			unit.getLowerLimit = (obj) => {return 0;};
			unit.getUpperLimit = (obj) => {return (obj as Worker).Building.WorkerLimit;};
			
			adjustNumberControl.outputList.Add(unit);
			
			adjustNumberControl.Event_Transformed += WorkerAmountChangeHandler;
			adjustNumberControl.Event_Alert += AlertMsgHandler;
		}
	}

	private void WorkerAmountChangeHandler(int amount)
	{
		UISystem.Instance.populationUI.RecordAndChangeWorkers(this.Worker.Id, amount);
		
		if(TutorialManager.CurrentIndex == TutorialManager.Index_DispatchFarmer 
		   || TutorialManager.CurrentIndex == TutorialManager.Index_DispatchMiller
		   || TutorialManager.CurrentIndex == TutorialManager.Index_DispatchWooder
		   || TutorialManager.CurrentIndex == TutorialManager.Index_DispatchRocker)
		{
			// During the four dispatch tutorial steps the tutorial advances once this worker fills
			// its building's limit.
			if(worker.PopulationCount == worker.Building.WorkerLimit)
			{
				TutorialManager.NextStep();
			}
		}
		
		if(Event_WorkerInDecreaseBtnOnClick != null)
		{
			// True for a positive amount; false for zero or a negative one.
			Event_WorkerInDecreaseBtnOnClick(amount > 0 ? true : false);
		}

		if(amount != 0)
			SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_number_change);
	}
	
	
	private void AlertMsgHandler(AlertMsg msg, object eventObject)
	{
		if(msg == AlertMsg.NoAlert)
			return;
		
		if(msg == AlertMsg.AdjustNumberResumed)
		{
			// 恢复到了。
		}
		else if(msg == AlertMsg.OutputReachUpperLimitAndDoNothing)
		{
		}
		else if(msg == AlertMsg.InputReachLowerLimitAndDoNothing)
		{
			// 人口不足没法养活更多小精灵。
			confirmWorker = eventObject as Worker;
			string tipString = string.Format(LocalizationTool.GetText("worker_not_enough"), confirmWorker.NameText, confirmWorker.Building.NameText);
			UISystem.ShowDialog(tipString, null, ConfirmStyle.Yes, XiaoChanStyle.naughty, ConfirmJumpToWorkerBuilding, null, LocalizationTool.GetText("jump_to"));
		}
	}
}
