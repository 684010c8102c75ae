/*
 * Keeps story tasks in taskDict keyed by task id, mirrors them into a sorted list of TaskItem rows
 * and shows details for the selected task. Full lists arrive through InitTaskData, server pushes
 * through AddNewTask, and submitted tasks leave through RemoveCompletedTask. Separately it counts
 * finished tasks awaiting submission per type, which drives the city red dot and
 * Event_NotifiedCountChanged. Prefabs load in Init, and RefreshTaskList does nothing until then,
 * so data received earlier is drawn when Init runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;
using SLGSanGuo.DataClass;

/// <summary>
/// 剧情任务: 任务列表、任务详情(发布者、进度、奖励)、跳转或提交
/// </summary>
public class TaskUI : BaseUI
{
    #region 字段
    public Action Event_CurrentTaskChanged;
    public Action Event_NotifiedCountChanged;

    public UIGrid taskGrid;
    public UIScrollView taskScrollView;
    public TaskHeadIconForScaleItem publisherHeadIcon;
    public UILabel taskDescLabel;
    public UILabel taskProcessLabel;
    public UIGrid rewardGrid;
    public TaskActionButton actionButton;
    public GameObject noTaskObject;
    public GameObject detailObject;

    private GameObject taskItemPrefab;
    private GameObject rewardItemPrefab;
    private Dictionary<int, Task> taskDict = new Dictionary<int, Task>();
    private List<TaskItem> taskItemList = new List<TaskItem>();
    /// <summary>
    /// Maps a type to the task ids waiting under it. Each id is stored at most once per type.
    /// </summary>
    private Dictionary<int, List<int>> notifiedTaskIds = new Dictionary<int, List<int>>();
    /// <summary>
    /// A reward row pool: it grows when a task has more rewards, and extra rows are hidden rather
    /// than destroyed.
    /// </summary>
    private List<MailAttachmentItem> rewardItemList = new List<MailAttachmentItem>();
    private Task currentSelectedTask;
    #endregion

    #region 属性
    public Task CurrentSelectedTask
    {
        get { return currentSelectedTask; }
        // Moves the progress subscription from the old task to the new one, so only the selected
        // task refreshes the detail. ReadTask runs on each newly selected task. The detail refresh
        // and the event fire even when the new value is null.
        set
        {
            if (currentSelectedTask != null)
            {
                currentSelectedTask.Event_TaskProcessChanged -= RefreshTaskDetail;
            }
            currentSelectedTask = value;
            if (currentSelectedTask != null)
            {
                currentSelectedTask.Event_TaskProcessChanged += RefreshTaskDetail;
                currentSelectedTask.ReadTask();
            }
            RefreshTaskDetail();
            if (Event_CurrentTaskChanged != null)
            {
                Event_CurrentTaskChanged();
            }
        }
    }

    /// <summary>
    /// 已完成待提交的任务数
    /// </summary>
    public int NotifiedTaskCount
    {
        get
        {
            // Sums the ids over all types. An id listed under two types counts twice.
            int count = 0;
            foreach (var ids in notifiedTaskIds.Values)
            {
                count += ids.Count;
            }
            return count;
        }
    }

    public Dictionary<int, Task> TaskDict
    {
        get { return taskDict; }
    }
    #endregion

    #region 方法
    void Start()
    {
        UISystem.Instance.taskUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        taskItemPrefab = Resources.Load("Prefab/TaskItem") as GameObject;
        rewardItemPrefab = Resources.Load("Prefab/MailAttachmentItem") as GameObject;
        RefreshTaskList();
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            RefreshTaskList();
            // Keeps the selection while it still exists. Otherwise it selects the first row, which
            // is a finished task if any, or null when the list is empty.
            if (currentSelectedTask == null || !taskDict.ContainsKey(currentSelectedTask.taskId))
            {
                CurrentSelectedTask = taskItemList.Count > 0 ? taskItemList[0].Task : null;
            }
            // Opening the page during the matching tutorial step moves the tutorial on.
            if (TutorialManager.CurrentIndex == TutorialManager.Index_GotoTask)
            {
                TutorialManager.NextStep();
            }
        }
    }

    /// <summary>
    /// 进入游戏时同步的任务列表: [{tid, state}]
    /// </summary>
    public void InitTaskData(JsonArray taskArray)
    {
        // Replaces all tasks and all waiting ids with the server's full list.
        taskDict.Clear();
        notifiedTaskIds.Clear();
        foreach (JsonObject taskData in taskArray)
        {
            AddTask(taskData);
        }
        // Before Init the prefab is null. Init then draws the list itself.
        if (taskItemPrefab != null)
        {
            RefreshTaskList();
        }
    }

    /// <summary>
    /// 服务器推送的新任务(gotNewTask): {tid, state} 或 {tasks:[{tid, state}]}
    /// </summary>
    public void AddNewTask(JsonObject data)
    {
        if (data.ContainsKey("tasks"))
        {
            foreach (JsonObject taskData in data["tasks"] as JsonArray)
            {
                AddTask(taskData);
            }
        }
        else
        {
            AddTask(data);
        }
        RefreshTaskList();
    }

    private void AddTask(JsonObject taskData)
    {
        int taskId = Convert.ToInt32(taskData["tid"]);
        // A task without "state" is created with state 0.
        int state = taskData.ContainsKey("state") ? Convert.ToInt32(taskData["state"]) : 0;
        // A duplicate id keeps its existing Task object, and ids with no config data are dropped
        // silently.
        if (!taskDict.ContainsKey(taskId) && DataManager.GetTaskData(taskId) != null)
        {
            taskDict.Add(taskId, new Task(taskId, state));
        }
    }

    /// <summary>
    /// 任务提交成功后移出列表
    /// </summary>
    public void RemoveCompletedTask(Task task, int type)
    {
        taskDict.Remove(task.taskId);
        RemoveNotifiedTask(task.taskId, type);
        // The field is cleared directly so the block below picks a fresh task after the list is
        // rebuilt.
        if (currentSelectedTask == task)
        {
            currentSelectedTask = null;
        }
        RefreshTaskList();
        if (currentSelectedTask == null)
        {
            CurrentSelectedTask = taskItemList.Count > 0 ? taskItemList[0].Task : null;
        }
    }

    public void AddNotifiedTaskId(int taskId, int type)
    {
        if (!notifiedTaskIds.ContainsKey(type))
        {
            notifiedTaskIds.Add(type, new List<int>());
        }
        // A repeated id is ignored, so the count event fires only on a real change.
        if (!notifiedTaskIds[type].Contains(taskId))
        {
            notifiedTaskIds[type].Add(taskId);
            NotifiedCountChanged();
        }
    }

    public void RemoveNotifiedTask(int taskId, int type)
    {
        // List.Remove returns false for an absent id, so no event fires then.
        if (notifiedTaskIds.ContainsKey(type) && notifiedTaskIds[type].Remove(taskId))
        {
            NotifiedCountChanged();
        }
    }

    private void NotifiedCountChanged()
    {
        if (UISystem.Instance.cityUI != null)
        {
            UISystem.Instance.cityUI.taskRedDot.SetActive(NotifiedTaskCount > 0);
        }
        if (Event_NotifiedCountChanged != null)
        {
            Event_NotifiedCountChanged();
        }
    }

    /// <summary>
    /// 刷新任务列表: 已完成的排在前面, 其余按任务ID
    /// </summary>
    private void RefreshTaskList()
    {
        if (taskItemPrefab == null)
        {
            return;
        }
        List<Task> tasks = new List<Task>(taskDict.Values);
        // Finished tasks come first, then ascending id. For example, ids 1, 2, 3 with only 3
        // finished sort to 3, 1, 2.
        tasks.Sort((a, b) =>
        {
            if (a.IsFinished != b.IsFinished)
                return a.IsFinished ? -1 : 1;
            return a.taskId.CompareTo(b.taskId);
        });

        // Trims surplus rows from the end, then grows, so existing rows are reused by index.
        for (int i = taskItemList.Count - 1; i >= tasks.Count; i--)
        {
            NGUITools.Destroy(taskItemList[i].gameObject);
            taskItemList.RemoveAt(i);
        }
        while (taskItemList.Count < tasks.Count)
        {
            taskItemList.Add(NGUITools.AddChild(taskGrid.gameObject, taskItemPrefab).GetComponent<TaskItem>());
        }
        for (int i = 0; i < tasks.Count; i++)
        {
            // A row is rebound only when its task differs, which avoids redundant refreshes.
            if (taskItemList[i].Task != tasks[i])
            {
                taskItemList[i].Task = tasks[i];
            }
        }
        // Layout is deferred to the grid's next update rather than done at once.
        taskGrid.repositionNow = true;
        noTaskObject.SetActive(tasks.Count == 0);
    }

    /// <summary>
    /// 刷新当前任务详情: 发布者、描述、进度、奖励与按钮状态
    /// </summary>
    private void RefreshTaskDetail()
    {
        Task task = currentSelectedTask;
        detailObject.SetActive(task != null);
        if (task == null)
        {
            return;
        }
        TaskData data = task.taskData;
        // When no NPC is found, the publisher icon keeps the previous task's image.
        NPCData npcData = DataManager.GetNPCData(data.PublisherValue);
        if (npcData != null)
        {
            publisherHeadIcon.Reset(npcData.Image, null);
        }
        taskDescLabel.text = LocalizationTool.GetText(string.Format("task_desc_{0}", task.taskId));
        // Progress is capped at the target, so 7 done out of 5 shows "5/5".
        taskProcessLabel.text = string.Format("{0}/{1}", Mathf.Min(task.CurrentTaskProcess, task.TargetTaskProcess), task.TargetTaskProcess);

        GiftData rewardData = DataManager.GetGiftData(data.TaskReward);
        int rewardCount = rewardData != null ? rewardData.RewardList.Count : 0;
        while (rewardItemList.Count < rewardCount)
        {
            rewardItemList.Add(NGUITools.AddChild(rewardGrid.gameObject, rewardItemPrefab).GetComponent<MailAttachmentItem>());
        }
        // With 4 pooled rows and 2 rewards, rows 0 and 1 are filled and rows 2 and 3 are hidden. A
        // missing gift config counts as 0 rewards.
        for (int i = 0; i < rewardItemList.Count; i++)
        {
            bool active = i < rewardCount;
            rewardItemList[i].gameObject.SetActive(active);
            if (active)
            {
                var reward = rewardData.RewardList[i];
                rewardItemList[i].Reset(reward.d2.d1, (ItemType)reward.d1, reward.d2.d2, true);
            }
        }
        rewardGrid.repositionNow = true;

        // A finished task takes priority over a jump target, and a task that is neither gets a
        // disabled button.
        if (task.IsFinished)
            actionButton.TaskState = TaskActionButton.State.Submit;
        else if (data.Jump > 0)
            actionButton.TaskState = TaskActionButton.State.Jump;
        else
            actionButton.TaskState = TaskActionButton.State.Disable;
    }
    #endregion

    #region 回调函数
    public void ActionButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (currentSelectedTask == null)
        {
            return;
        }
        // The Disable state falls through with no action.
        switch (actionButton.TaskState)
        {
            case TaskActionButton.State.Submit:
                currentSelectedTask.CompleleTask();
                break;
            case TaskActionButton.State.Jump:
                // The page is closed before the jump runs.
                SetPageVisible(false);
                currentSelectedTask.Jump();
                break;
        }
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }
    #endregion
}
