/*
 * Keeps the client's table of live tasks, keyed by task id, and works out how far each one has
 * progressed. Server replies from sync, refresh, finish and read requests add, update or remove
 * entries and then raise the matching Action callbacks. Progress is read on demand through a table
 * of value functions keyed by the task's target type. That table is filled by Init, which the lazy
 * Instance getter runs right after construction. CheckNeedNotice scans every task and reports,
 * overall and per task type, whether anything is ready to hand in.
 */
using System;
using SLGSanGuo.DataClass;
using System.Collections.Generic;
using GOLib;
using SimpleJson;
using UnityEngine;

/// <summary>
/// One live task: its static TaskData, the head icon and atlas resolved from its publisher, its
/// server state and a UI selection flag. Instances are built only by AddNewTask.
/// </summary>
public class TaskInstance_Old
{
    /// <summary>
    /// 元数据
    /// </summary>
    public TaskData metaData;

    /// <summary>
    /// 伙伴图像
    /// </summary>
    public String headIcon;

    /// <summary>
    /// 伙伴图集
    /// </summary>
    public UIAtlas atlas;

    /// <summary>
    /// 任务进度
    /// </summary>
    public int value;

    /// <summary>
    /// 服务器状态
    /// </summary>
    public TaskState_Old state;

    /// <summary>
    /// 是否显示选中界面
    /// </summary>
    public bool selected;
}

public class Task_Old
{
    private static Task_Old instance;

    /// <summary>
    /// Lazily creates the single instance on first access and runs Init on it straight away.
    /// Objects made through the public constructor never have their value functions registered.
    /// </summary>
    public static Task_Old Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Task_Old();
                instance.Init();
            }
            return instance;
        }
    }
    /// <summary>
    /// 任务条件获得函数
    /// </summary>
    /// <param name="targetID"></param>
    /// <returns></returns>
    private delegate int TaskValueFun(int targetID);

    /// <summary>
    /// 任务实例列表
    /// </summary>
    private Dictionary<int, TaskInstance_Old> taskInstances;

    
    /// <summary>
    /// Always returns the singleton's dictionary, whichever object the property is read through.
    /// </summary>
    public Dictionary<int, TaskInstance_Old> TaskInstances
    {
        get { return Instance.taskInstances; }
    }

    /// <summary>
    /// 新任务添加
    /// </summary>
    public Action<TaskInstance_Old> OnNewTaskAdded;

    /// <summary>
    /// 任务完成
    /// </summary>
    public Action<TaskInstance_Old,JsonObject> OnTaskFinished;

    /// <summary>
    /// 任务状态更新
    /// </summary>
    public Action<TaskInstance_Old> OnTaskRead;

    /// <summary>
    /// 任务条件获得函数字典
    /// </summary>
    private Dictionary<int, TaskValueFun> taskValuesFuns;

    /// <summary>
    /// These start as empty lambdas, so CheckNeedNotice can invoke them with no null check. Code
    /// that assigns null instead of using += would break that call.
    /// </summary>
    public Action<bool> Event_MajorTask_Updated = value => { };
    public Action<bool> Event_MinorTask_Updated = value => { };
    public Action<bool> Event_DelegateTask_Updated = value => { };

    public Task_Old()
    {
        taskInstances = new Dictionary<int, TaskInstance_Old>();
        taskValuesFuns = new Dictionary<int, TaskValueFun>();
    }

    /// <summary>
    /// 获取任务实例
    /// </summary>
    /// <param name="taskID"></param>
    /// <returns></returns>
    public TaskInstance_Old GetTaskInstance(int taskID)
    {
        // Returns null for an unknown id. GetTaskProgress, CheckTaskComplete and
        // FinishTaskResponse rely on this null result.
        if (taskInstances.ContainsKey(taskID))
        {
            return taskInstances[taskID];
        }
        return null;
    }


    /// <summary>
    /// Initial sync: each entry's "value" field is taken as the task's state. AddNewTask overwrites
    /// any task that already has the same id.
    /// </summary>
    public static void InitSyncData(JsonArray taskArray)
    {
        foreach (JsonObject task in taskArray)
        {
            int taskId = Convert.ToInt32(task["tid"]);
            int taskState = Convert.ToInt32(task["value"]);
            Instance.AddNewTask(taskId, taskState);
        }
    }

    /// <summary>
    ///  任务刷新计时器
    /// </summary>
    private static float timer = 0f;

    public static void Update()
    {
        // Adds the unscaled frame time and wraps the counter back to zero once it reaches 3
        // seconds.
        timer += RealTime.deltaTime;
        if (timer >= 3)
        {
            timer = 0;
        }
    }

    /// <summary>
    /// 服务器更新所有任务后
    /// </summary>
    /// <param name="data"></param>
    public static void OnNetGotNewTask(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("RefreshTaskProgress --------------- with code:{0} data:{1}", code, data));
        // Non-OK codes are only logged and leave the task table unchanged.
        if (NetworkManager.CODE_OK == code)
        {
            JsonArray taskInfo = data["tasks"] as JsonArray;
            foreach (JsonObject task in taskInfo)
            {
                // Null entries in the "tasks" array are skipped. Here the state comes from the
                // "state" field, not "value" as in InitSyncData.
                if(task != null)
                {
                    int taskId = Convert.ToInt32(task["tid"]);
                    int taskState = Convert.ToInt32(task["state"]);
                    Instance.AddNewTask(taskId, taskState);
                }
            }
        }
    }

    #region 服务器响应请求完成任务的消息
    /// <summary>
    /// 完成任务响应
    /// </summary>
    /// <param name="data"></param>
    public void FinishTaskResponse(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("Task Finish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            int taskId = Convert.ToInt32(data["tid"]);
            TaskInstance_Old current = GetTaskInstance(taskId);
            JsonObject reward = data["reward"] as JsonObject;

            // For target type 4, the resource type in Init's table, the server's new count for
            // resource "rid" is written to GameSystem before listeners hear of the finish.
            if (current != null && current.metaData.TargetType == 4)
            {
                int resid = Convert.ToInt32(data["rid"]);
                int newNums = Convert.ToInt32(data["newNums"]);

                GameSystem.SetResourceCount((ResourceId)resid, newNums);
            }

            if (current != null)
            {
                // OnTaskFinished runs before the removal, so handlers can still find the task
                // through GetTaskInstance. After that it is gone from the table.
                if (OnTaskFinished != null)
                {
                    OnTaskFinished(current, reward);
                }
                taskInstances.Remove(taskId);
            }
        }
    }

    public void ReadTaskResponse(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("Task Read --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            int taskId = Convert.ToInt32(data["tid"]);
            TaskInstance_Old current = GetTaskInstance(taskId);
            // A read reply moves the task to the Process state and then notifies OnTaskRead.
            current.state = TaskState_Old.Process;
            if (OnTaskRead != null)
            {
                OnTaskRead(current);
            }
        }
    }
    #endregion

    /// <summary>
    /// Loads the task's TaskData by id, resolves the publisher icon and casts the int state to
    /// TaskState_Old. Assigning through the indexer replaces an existing task with the same id and
    /// does not throw. OnNewTaskAdded fires for replacements as well.
    /// </summary>
    public TaskInstance_Old AddNewTask(int taskID, int taskState)
    {
        TaskInstance_Old newTask = new TaskInstance_Old();
        newTask.metaData = DataManager.GetTaskData(taskID);
        string headIconName = string.Empty;
        UIAtlas atlas = null;
        TranslatePublisherToHeadicon(newTask.metaData.PublisherType, newTask.metaData.PublisherValue, out headIconName, out atlas);
        newTask.headIcon = headIconName;
        newTask.atlas = atlas;
        newTask.state = (TaskState_Old)taskState;
        taskInstances[taskID] = newTask;
        if (OnNewTaskAdded != null)
        {
            OnNewTaskAdded(newTask);
        }
        return newTask;
    }

    /// <summary>
    /// 通知服务器完成任务
    /// </summary>
    /// <param name="taskID"></param>
    public void FinishTaskRequest(int taskID)
    {
        // The reply arrives asynchronously through FinishTaskResponse; the local table does not
        // change until then.
        NetworkManager.FinishTask(taskID, FinishTaskResponse);
    }

    /// <summary>
    /// 通知服务器已读任务
    /// </summary>
    /// <param name="taskID"></param>
    public void ReadTaskRequest(int taskID)
    {
        NetworkManager.ReadTask(taskID, ReadTaskResponse);
    }

    /// <summary>
    /// 获取任务进度
    /// </summary>
    /// <param name="taskID"></param>
    /// <returns></returns>
    public int GetTaskProgress(int taskID)
    {
        TaskInstance_Old taskInstance = GetTaskInstance(taskID);
        if (taskInstance == null)
        {
            return 0;
        }
        int taskTargetType = taskInstance.metaData.TargetType;
        // Only target types 1 to 7 have value functions registered by Init. Any other type reports
        // 0 and does not touch the table.
        if (taskTargetType < 1 || taskTargetType > 7)
        {
            return 0;
        }
        int value = taskValuesFuns[taskTargetType](taskInstance.metaData.TargetID);
        return value;
    }

    /// <summary>
    /// Complete when progress reaches or passes TargetValue; for example, progress 5 against target
    /// 5 gives true. A task whose target type is outside 1 to 7 reports 0 progress, so it counts as
    /// complete only when TargetValue is 0 or less.
    /// </summary>
    public bool CheckTaskComplete(int taskID)
    {
        TaskInstance_Old current = GetTaskInstance(taskID);
        if (current == null)
        {
            return false;
        }
        int value = GetTaskProgress(taskID);
        return value >= current.metaData.TargetValue;
    }

    public bool CheckNeedNotice()
    {
        bool isMajorTask = false;
        bool isMinorTask = false;
        bool isDelegateTask = false;
        bool isNeedNotice = false;
        // Type 1, 2 and 3 tasks each set their own flag. Any completed task, of any type, sets
        // isNeedNotice.
        foreach (TaskInstance_Old current in taskInstances.Values)
        {
            isNeedNotice |= CheckTaskComplete(current.metaData.ID);
            switch (current.metaData.Type)
            {
                case 1:
                    isMajorTask |= CheckTaskComplete(current.metaData.ID);
                    break;
                case 2:
                    isMinorTask |= CheckTaskComplete(current.metaData.ID);
                    break;
                case 3:
                    isDelegateTask |= CheckTaskComplete(current.metaData.ID);
                    break;
            }
            // Stops scanning once all four flags are true, since no later task can change them.
            // The three events still fire with the final flags.
            if (isNeedNotice && isMajorTask && isMinorTask && isDelegateTask)
            {
                break;
            }
        }
        Event_MajorTask_Updated(isMajorTask);
        Event_MinorTask_Updated(isMinorTask);
        Event_DelegateTask_Updated(isDelegateTask);
        return isNeedNotice;
    }

    /// <summary>
    /// 初始化各任务条件对应获得数值函数
    /// </summary>
    private void Init()
    {
        // The keys are TaskData target types and must match the range check in GetTaskProgress.
        taskValuesFuns[1] = GetTargetValue_BuildingLevel;
        taskValuesFuns[2] = GetTargetValue_HeroNumber;
        taskValuesFuns[3] = GetTargetValue_TrainingLevel;
        taskValuesFuns[4] = GetTargetValue_ResourceNumber;
        taskValuesFuns[5] = GetTargetValue_SubCityNumber;
        taskValuesFuns[6] = GetTargetValue_CityLevel;
        taskValuesFuns[7] = GetTargetValue_EnterFamily;
    }

    /// <summary>
    /// 获得建筑等级
    /// </summary>
    /// <param name="targetID"></param>
    /// <returns></returns>
    private int GetTargetValue_BuildingLevel(int targetID)
    {
        Building building = GameSystem.GetBuilding((BuildingId)targetID);
        return building.Level;
    }

    /// <summary>
    /// 获得知名武将数目
    /// </summary>
    /// <param name="targetID"></param>
    /// <returns></returns>
    private int GetTargetValue_HeroNumber(int targetID)
    {
        // The target id is ignored. The result is the number of heroes in quality groups 3 and 4;
        // for example {3:2, 4:1} gives 3, and a missing key adds nothing.
        Dictionary<int, int> heroNumberDic = Hero.qualityNumberDict;
        int number = 0;
        if (heroNumberDic.ContainsKey(3))
        {
            number += heroNumberDic[3];
        }
        
        if (heroNumberDic.ContainsKey(4))
        {
            number += heroNumberDic[4];
        }
        return number;
    }

    /// <summary>
    /// 获得士兵等级
    /// </summary>
    /// <param name="targetID"></param>
    /// <returns></returns>
    private int GetTargetValue_TrainingLevel(int targetID)
    {
        Soldier soldier = GameSystem.GetSoldier((SoldierId)targetID);
        return soldier.DisplayLevel;
        
    }

    /// <summary>
    /// 获得资源拥有量
    /// </summary>
    /// <param name="targetID"></param>
    /// <returns></returns>
    private int GetTargetValue_ResourceNumber(int targetID)
    {
        int number = GameSystem.GetResourceCount((ResourceId)targetID);
        return number;
    }

    /// <summary>
    /// 获得自己当前子城数
    /// </summary>
    /// <param name="targetID"></param>
    /// <returns></returns>
    private int GetTargetValue_SubCityNumber(int targetID)
    {
        return City.SubCityCount;
    }

    /// <summary>
    /// 获得自己当前城阶
    /// </summary>
    /// <param name="targetID"></param>
    /// <returns></returns>
    private int GetTargetValue_CityLevel(int targetID)
    {
        return City.CityLevel;
    }

    private int GetTargetValue_EnterFamily(int targetID)
    {
        // Gives 1 when the player has a family id above zero and 0 otherwise, so a task target of
        // 1 means the player has joined a family.
        return Player.FamilyId <= 0 ? 0 : 1;
    }

    #region publisher转换
    /// <summary>
    /// publisher转换头像、相关资源的图集
    /// </summary>
    /// <param name="pPublisherType"></param>
    /// <param name="pPublisherValue"></param>
    /// <param name="spriteName"></param>
    /// <param name="atlas"></param>
    private void TranslatePublisherToHeadicon(int pPublisherType, int pPublisherValue, out string spriteName, out UIAtlas atlas)
    {
        // These defaults are what an unknown publisher type or a missing data row returns: an
        // empty sprite name and a null atlas.
        spriteName = string.Empty;
        atlas = null;

        switch (pPublisherType)
        {
            case (int)ePublisherType.City:
                NPCData npcData = DataManager.GetNPCData(pPublisherValue);
                if (npcData != null)
                {
                    spriteName = npcData.Image;
                    atlas = UISystem.Instance.headIconChoosingUI.atlasMain.atlas;
                }
                break;
            case (int)ePublisherType.Hero:
                HeroData heroData = DataManager.GetHeroData(pPublisherValue);
                if (heroData != null)
                {
                    spriteName = heroData.Image;
                    // Hero portraits here, and the city-governor portrait below, leave the atlas
                    // null, while NPC, soldier and worker publishers use one of the head-icon
                    // chooser's atlases.
                    atlas = null;
                }
                break;
            case (int)ePublisherType.Soldier:
                SoldierData soldierData = DataManager.GetSoldierData(pPublisherValue);
                if (soldierData != null)
                {
                    spriteName = soldierData.Image;
                    atlas = UISystem.Instance.headIconChoosingUI.atlasPerson.atlas;
                }
                break;
            case (int)ePublisherType.Worker:
                WorkerData workerData = DataManager.GetWorkerData(pPublisherValue);
                if (workerData != null)
                {
                    spriteName = workerData.Image;
                    atlas = UISystem.Instance.headIconChoosingUI.atlasPerson.atlas;
                }
                break;
            case (int)ePublisherType.ThisCity:
                // The publisher value is not used here. The player's own city number finds the NPC
                // city, whose Satrap id then selects the hero portrait.
                NPCCityData npCityData = DataManager.GetNPCCityData(Player.CityNo);
                if (npCityData != null)
                {
                    HeroData pHeroData = DataManager.GetHeroData(npCityData.Satrap);
                    if (pHeroData != null)
                    {
                        spriteName = pHeroData.Image;
                        atlas = null;
                    }
                }
                break;
        }
    }
    #endregion

}
