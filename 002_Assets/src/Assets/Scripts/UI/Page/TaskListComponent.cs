/*
 * Lists old task instances in a scroll view through a fixed pool of ten rows that UIWrapContent
 * recycles. taskList is kept sorted by task ID, and wrap indexes count down from 0, so realIndex
 * -n shows taskList[n]. Adding or removing a task resizes the wrap range, re-sorts the visible
 * rows and re-selects when needed. Selection is stored both in focusTaskInstance and in each
 * instance's selected flag. SelectItem clears the old flag, sets the new one, refreshes row focus
 * and raises OnItemSelected.
 */
using UnityEngine;
using System.Collections.Specialized;
using SLGSanGuo.DataClass;

public class TaskListComponent : MonoBehaviour {
	
	public UIGrid grid;
	private TaskInstance_Old focusTaskInstance;
	public System.Action<TaskInstance_Old> OnItemSelected;
	private GameObject taskItemPrefab;
	public System.Collections.Generic.List<TaskItemComponent> taskItemList = new System.Collections.Generic.List<TaskItemComponent>();
	public OrderedDictionary orderedTasks = new OrderedDictionary();
	
	public System.Collections.Generic.List<TaskInstance_Old> taskList = new System.Collections.Generic.List<TaskInstance_Old>();
	
	public UIScrollView scrollView;
	public UIWrapContent wrapContent;
	
	// Use this for initialization
	void Start () 
	{
		this.taskItemPrefab = Resources.Load("Prefab/TaskItemComponent") as GameObject;
		// The range starts as the single index 0 and grows only as tasks are added.
		this.wrapContent.minIndex = 0;
		this.wrapContent.maxIndex = 0;
		this.wrapContent.onInitializeItem += InitializeItem;
		// Ten empty rows are created whatever the task count; they hide until InitializeItem binds
		// an instance.
		for(int i = 0;i<10;++i)
		{
			this.CreateTaskItemComponenet(null, i);
		}
		Debug.Log("TaskListComponent::Start::"+this.taskItemList.Count.ToString());
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Rows with no instance are skipped; their focus was already cleared when they were unbound.
	/// </summary>
	private void UpdateTaskItemsState()
	{
		for(int i = 0;i< this.taskItemList.Count;i++)
		{
			TaskItemComponent item = this.taskItemList[i];
			if(item.TaskInstance != null)
			{
				item.SetFocus(item.TaskInstance.selected);
			}
		}
	}
	
	private void InitializeItem(GameObject itemObj,int wrapIndex,int realIndex)
	{
		TaskInstance_Old taskInstance = null;
		// Negates the index: realIndex 0, -1, -2 map to taskList[0], [1], [2]. Anything outside
		// the list binds null, which hides the row.
		if(-realIndex>=0 && -realIndex<this.taskList.Count)
		{
			taskInstance = taskList[-realIndex];
		}
		
		TaskItemComponent item = itemObj.GetComponent<TaskItemComponent>();
		item.TaskInstance = taskInstance;
		this.scrollView.InvalidateBounds();
	}
	
	/// <summary>
	/// Showing the list always selects its first entry, or nothing when empty.
	/// </summary>
	public void SetActive(bool active)
	{
		this.gameObject.SetActive(active);
		if(active)
		{
			SelectItem(0);
		}
	}
	
	public TaskInstance_Old GetItem(int index)
	{
		if(index<0 || index>=this.taskList.Count)
		{
			return null;
		}
		return this.taskList[index];
	}
	
	/// <summary>
	/// An index outside the list clears the selection instead of failing.
	/// </summary>
	public void SelectItem(int index)
	{
		if(index<0 || index>=this.taskList.Count)
		{
			SelectItem(null);
			return;
		}
		
		TaskInstance_Old taskInstance =  this.taskList[index];
		
		SelectItem( taskInstance);
	}
	
	public void SelectItem(TaskInstance_Old taskInstance)
	{
		if(focusTaskInstance!=null)
		{
			focusTaskInstance.selected = false;
		}
		
		if(taskInstance!=null)
		{
			taskInstance.selected = true;
		}
		focusTaskInstance = taskInstance;
		UpdateTaskItemsState();
		if(this.OnItemSelected!=null)
		{
			this.OnItemSelected(taskInstance);
		}
	}
	
	public TaskItemComponent CreateTaskItemComponenet(TaskInstance_Old taskInstance,int index)
	{
		GameObject taskItemObj = NGUITools.AddChild(grid.gameObject,taskItemPrefab);
		taskItemObj.name = "TaskItem_"+index.ToString();
		TaskItemComponent taskItemComponent = taskItemObj.GetComponent<TaskItemComponent>();
		taskItemComponent.owner = this;
		taskItemComponent.TaskInstance = taskInstance;
		this.taskItemList.Add(taskItemComponent);
		return taskItemComponent;
	}
	
	/// <summary>
	/// Nothing is returned; rows are bound later through InitializeItem.
	/// </summary>
	public TaskItemComponent AddTaskItemComponent(TaskInstance_Old taskInstance)
	{
		this.taskList.Add(taskInstance);
		this.taskList.Sort(SortByTaskId);
		// With 3 tasks minIndex is -2, so indexes 0 to -2 are valid.
		this.wrapContent.minIndex = -(this.taskList.Count-1);
		UpdateUI();
		// Only the first added task is auto-selected; later additions keep the current focus.
		if(this.focusTaskInstance == null)
		{
			this.SelectItem(0);
		}
		return null;
	}
	
	public void RemoveTaskItemComponent(TaskInstance_Old taskInstance)
	{
		if(this.focusTaskInstance == taskInstance)
		{
			this.focusTaskInstance = null;
		}
		this.taskList.Remove(taskInstance);
		// The Max keeps minIndex at 0 for an empty list instead of becoming +1.
		this.wrapContent.minIndex = -(Mathf.Max(this.taskList.Count,1)-1);
		UpdateUI();
		// After a removal the selection returns to the first entry, or nothing when the list is
		// empty.
		this.SelectItem(0);
	}
	
	public void UpdateUI()
	{
		// Re-sorts the rows before and after resetting the scroll position so the recycled rows
		// are rebound around the new position.
		this.wrapContent.SortBasedOnScrollMovement();
		this.grid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
		this.wrapContent.SortBasedOnScrollMovement();
	}
	
	public void UpdateItemsState()
	{
		foreach(TaskItemComponent item in taskItemList)
		{
			item.RefreshUI();
		}
	}
	
	private int SortByTaskId(TaskInstance_Old a,TaskInstance_Old b)
	{
		// Ascending order by task ID.
		return a.metaData.ID-b.metaData.ID;
	}
}
