/*
 * Wraps one task from DataManager with a watcher that measures progress and a jumper that
 * navigates toward its goal. Progress changes flow from the watcher into Event_TaskProcessChanged.
 * RenewNotifyState uses that event to add or remove the task in the task UI's notification list
 * when IsFinished flips. Completing a task and marking it read are server round trips whose
 * callbacks check the returned task id before acting.
 */
using System;
using SimpleJson;
using SLGSanGuo.DataClass;

public class Task
{
	public Action Event_TaskReadChanged;
    public Action Event_TaskProcessChanged = delegate { };
	public Action Event_TaskNotifyChanged;

    public int taskId;
	public TaskData taskData;
	
    private BaseTaskWatcher taskWatcher;
    private BaseTaskJumper taskJumper;
	private bool isRead;
	private bool isNotified = false;
	
	#region initialization
    public Task(int pTaskId,int state)
    {
	    taskData = DataManager.GetTaskData(pTaskId);
        taskId = pTaskId;

		// Any positive state counts as already read.
		if (state > 0) 
		{ IsRead = true; }
		else
		{ IsRead = false; }
		
		taskWatcher = TaskWatcherCreator.CreateTaskWatcher(taskData.TargetType, taskData.TargetID, taskData.TargetValue
                                                            , delegate
                                                            {
                                                                // Reads the event field when called, so handlers
                                                                // added later, such as RenewNotifyState, still run.
                                                                Event_TaskProcessChanged();
                                                            }
                                                          );
        taskJumper = TaskJumperCreator.CreateTaskJumper(taskData.TargetType, taskData.TargetID, taskData.Jump);
        Event_TaskProcessChanged += RenewNotifyState;
        // isNotified starts false, so a task already finished at construction is added to the
        // notification list here.
        RenewNotifyState();
    }

	public bool IsRead
	{
		get { return isRead; }
		set 
		{ 
			isRead = value; 
			
			if (Event_TaskReadChanged != null)
			{ Event_TaskReadChanged(); }
		}
	}
	
	public void CompleteTaskSuccess()
	{
    	UISystem.Instance.taskUI.RemoveCompletedTask(this, taskData.Type);
		
		// Unhooks the watcher so a completed task stops reacting to progress.
		taskWatcher.RemoveEventAfterTaskComplete ();
		UISystem.Instance.taskUI.RemoveNotifiedTask(taskData.ID,taskData.Type);
	}
    #endregion
	
	#region severs,client call for server data and funcs
    /// <summary>
    /// Called when Task done and user manually clicks to acknowledge task's completion.
	/// Sends task Complete success signal.
    /// </summary>
    public void CompleleTask()
    {
        // Does nothing until progress reaches the target.
        if (IsFinished)
        {
            NetworkManager.FinishTask(taskId, CompleteTaskCallback);
        }
    }

    public void ReadTask() {
		if (!IsRead)
		{
			NetworkManager.ReadTask(taskId, ReadTaskCallback);
		}
    }
	
	/// <summary>
	/// Gets the current task process.
	/// </summary>
	/// <value>The current task process.</value>
	public int CurrentTaskProcess
	{ 
        get 
        { 
            return this.taskWatcher.GetCurrentProcess(); 
        } 
	}
	
	/// <summary>
	/// Gets the target task process.
	/// </summary>
	/// <value>The target task process.</value>
	public int TargetTaskProcess
	{ 
        get 
        {
            return this.taskWatcher.GetTargetProcess();
        }
    }

    public void Jump()
    {
        this.taskJumper.Jump();
    }

    public bool IsFinished
    {
        get 
        {
            // For example, a building at level 5 against a target of 5 counts as finished.
            return this.CurrentTaskProcess >= this.TargetTaskProcess; 
        }
    }

    private void RenewNotifyState()
    {
        bool lastState = isNotified;
        
        if (IsFinished) {
            isNotified = true;
        } else {
            isNotified = false;
        }

        // The UI lists change only when the state flips, so repeated progress events do not add
        // the same task twice.
        if (lastState != isNotified) {
            if (isNotified) {
                // Add Task into update notification list.
                UISystem.Instance.taskUI.AddNotifiedTaskId(taskData.ID, taskData.Type);

            } else {
                // Remove Task from update notification list if there is one.
                UISystem.Instance.taskUI.RemoveNotifiedTask(taskData.ID, taskData.Type);
            }

			if (Event_TaskNotifyChanged != null)
			{ Event_TaskNotifyChanged();}
        }
    }
    #endregion

    #region networks callbacks
    private void CompleteTaskCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log("CompleteTaskCallback --------------- with code:" + code + " data:" + data);
        if (NetworkManager.CODE_OK == code)
        {
            // Task complete
            int taskId = Convert.ToInt32(data["tid"]);
            // A reply for another task id is logged and ignored.
            if (taskId != this.taskId)
            {
                UnityEngine.Debug.LogWarning(">>>> CompleteTaskCallback : taskId error");
                return;
            }

            JsonObject reward = data["reward"] as JsonObject;
            UISystem.ShowRewardDialog(
                LocalizationTool.GetText("receive"),
                LocalizationTool.GetText("confirm"),
                ItemHelper.ReceiveItems(reward, false, false),
                false);

			// For tasks whose TargetType is 4, the reply also carries a resource id and its new
			// count, and the local count is set to it.
			if(taskData.TargetType == 4)
			{
				int rid = Convert.ToInt32(data["rid"]);
				int newNums = Convert.ToInt32(data["newNums"]);
				GameSystem.SetResourceCount((ResourceId)rid,newNums);
			}

            // Runs after the reward dialog is shown, removing the task from the UI and unhooking
            // its watcher.
            CompleteTaskSuccess();
        }
    }

	/// <summary>
	/// Reads the task call-back function.
	/// </summary>
	/// <param name="data">Data.</param>
	private void ReadTaskCallback(JsonObject data) {
        int code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log("ReadTaskCallback --------------- with code:" + code + " data:" + data);
        if (NetworkManager.CODE_OK == code)
        {
            int taskId = Convert.ToInt32(data["tid"]);
            if (taskId != this.taskId) {
                UnityEngine.Debug.LogWarning(">>>> ReadTaskCallback : taskId error");
                return;
            }

            // Setting IsRead raises Event_TaskReadChanged; ReadTask skips the request once this is
            // true.
            IsRead = true;
        }
	}
    #endregion
}
