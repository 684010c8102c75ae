/*
 * Shows one task row in the task page, with a title, a red point for finished tasks and pressed or
 * unpressed backgrounds. Assigning Task moves the handlers for progress, read and selection
 * changes from the old task to the new one, then redraws. OnDestroy assigns null so no handler
 * outlives the row. A click makes this row's task the page's current selection. Each row then
 * redraws its pressed state through UpdateSelectedState when the page raises
 * Event_CurrentTaskChanged.
 */
using UnityEngine;
using SLGSanGuo.DataClass;

public class TaskItem : MonoBehaviour {
	
	public UISprite backgroundPressedSprite;
	public UISprite backgroundUnpressedSprite;
	public UILabel titlePressedLabel;
	public UILabel titleUnpressedlabel;
	public UISprite redPointSprite;
	
	private Task task;
	public Task Task
	{
		get
		{
			return this.task;
		}
		set
		{
			if(this.task!=null)
			{
				this.task.Event_TaskProcessChanged -= UpdateTaskRedPoint;
				this.task.Event_TaskReadChanged -= UpdateTaskRedPoint;
				UISystem.Instance.taskUI.Event_CurrentTaskChanged -= UpdateSelectedState;
			}
			
			this.task = value;
			
			if(this.task!=null)
			{
				this.task.Event_TaskProcessChanged += UpdateTaskRedPoint;
				this.task.Event_TaskReadChanged += UpdateTaskRedPoint;
				UISystem.Instance.taskUI.Event_CurrentTaskChanged += UpdateSelectedState;
			}
			
			// A null task detaches its handlers but leaves the labels and sprites as they were.
			if(this.task!=null) UpdateAll();
		}
	}
	
	private void UpdateAll()
	{
		UpdateTaskName();
		UpdateTaskRedPoint();
		UpdateSelectedState();
	}

	private void UpdateTaskName()
	{
		// Both labels carry the same text, so switching between pressed and unpressed never
		// changes the title.
		titlePressedLabel.text = LocalizationTool.GetText(string.Format("task_name_{0}",this.Task.taskId));
		titleUnpressedlabel.text = titlePressedLabel.text;
	}
	
	private void UpdateTaskRedPoint()
	{
		if(this.Task.IsFinished)
		{
			redPointSprite.gameObject.SetActive(true);
		}
		else
		{
			redPointSprite.gameObject.SetActive(false);
		}
	}
	
	private void UpdateSelectedState()
	{
		// Compares by reference to the page's current selection.
		if(this.Task == UISystem.Instance.taskUI.CurrentSelectedTask)
		{
			this.backgroundPressedSprite.gameObject.SetActive(true);
			this.titlePressedLabel.gameObject.SetActive(true);
			this.backgroundUnpressedSprite.gameObject.SetActive(false);
			this.titleUnpressedlabel.gameObject.SetActive(false);
		}
		else
		{
			this.backgroundPressedSprite.gameObject.SetActive(false);
			this.titlePressedLabel.gameObject.SetActive(false);
			this.backgroundUnpressedSprite.gameObject.SetActive(true);
			this.titleUnpressedlabel.gameObject.SetActive(true);
		}
	}
	
	void OnDestroy()
	{
		Task = null;
	}
	
	public void ItemOnClick ()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		UISystem.Instance.taskUI.CurrentSelectedTask = Task;
	}
}
