/*
 * Shows one pooled row of the old task list. TaskListComponent recycles these rows and assigns
 * TaskInstance, which redraws the row. A null instance hides the row and clears its focus.
 * Otherwise the row shows the localized task name, focus from the instance's selected flag and a
 * new badge when the task is complete. Start subscribes to the shared OnTaskRead event and
 * OnDestroy unsubscribes, and a click forwards this row's instance to the owner list.
 */
using UnityEngine;
using SLGSanGuo.DataClass;

public class TaskItemComponent : MonoBehaviour {
	public UILabel taskTitleUnpressedLabel;
	public UILabel taskTitlePressedLabel;
	public UISprite normalBGSprite;
	public UISprite focusBGSprite;
	public UISprite newSprite;
	public TaskListComponent owner;
	
	private TaskInstance_Old taskInstance;
	
	public TaskInstance_Old TaskInstance
	{
		get
		{
			return taskInstance;
		}
		
		set
		{
			taskInstance = value;
			RefreshUI();
		}
	}
	// Use this for initialization
	void Start ()
	{
		Task_Old.Instance.OnTaskRead += OnRead;
	}
	
	void OnDestroy ()
	{
		Task_Old.Instance.OnTaskRead -= OnRead;
	}
	
	void Awake ()
	{
		
	}
	
	public void SetFocus(bool isFocus)
	{
		this.normalBGSprite.gameObject.SetActive(!isFocus);
		this.focusBGSprite.gameObject.SetActive(isFocus);
		this.taskTitlePressedLabel.gameObject.SetActive(isFocus);
		this.taskTitleUnpressedLabel.gameObject.SetActive(!isFocus);
		if(isFocus)
		{
			// Focused rows are taller, so the badge moves up to y 21.8 and back to 12 when
			// unfocused.
			this.newSprite.transform.localPosition = new Vector3(newSprite.transform.localPosition.x,21.8f,newSprite.transform.localPosition.z);
		}
		else
		{
			this.newSprite.transform.localPosition = new Vector3(newSprite.transform.localPosition.x,12,newSprite.transform.localPosition.z);
		}
		
	}
	
	public void OnClick()
	{
		owner.SelectItem(this.TaskInstance);
	}
	
	public void OnRead(TaskInstance_Old taskInstance)
	{
		// The event fires for any task, so only the row showing that instance redraws.
		if(this.taskInstance == taskInstance)
		{
			RefreshUI();
		}
	}
	
	public void RefreshUI()
	{
		bool isActive = false;
		isActive = (taskInstance == null)?false:true;
		this.gameObject.SetActive(isActive);
		if(!isActive)
		{
			SetFocus(false);
			return;
		}
		SetFocus(taskInstance.selected);
		SLGSanGuo.DataClass.TaskData task = DataManager.GetTaskData(taskInstance.metaData.ID);
		// Without task data the row stays visible with its previous titles and badge.
		if(task==null)
		{
			return;
		}
		string resKey = "task_name_" + task.ID.ToString();
		this.taskTitleUnpressedLabel.text = LocalizationTool.GetText(resKey);
		this.taskTitlePressedLabel.text = LocalizationTool.GetText(resKey);
		bool isNew = Task_Old.Instance.CheckTaskComplete(taskInstance.metaData.ID);
		this.newSprite.gameObject.SetActive(isNew);
		
	}
}
