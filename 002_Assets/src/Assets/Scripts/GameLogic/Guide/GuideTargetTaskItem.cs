/*
 * Shows one target in the guide's target tab. Reset creates a task watcher for target type 1, 2 or
 * 3, with OnProcessChanged as its callback. UpdateTask then writes the localized title and either
 * "current/target" or a check mark. Whenever progress changes and the target is reached,
 * Event_TaskComplete is raised and the display refreshes. CleanTask asks the watcher to drop its
 * event after completion.
 */
using SimpleJson;
using System;
using UnityEngine;

/// <summary>
/// 本组件用于 辅助功能引导的 目标页签 中 每一个目标任务项
/// </summary>
public class GuideTargetTaskItem : MonoBehaviour 
{
    public Action Event_TaskComplete;


    /// <summary>
    /// 目标文本
    /// </summary>
    public UILabel taskTitleLabel;
    /// <summary>
    /// 当前进度/目标进度
    /// </summary>
    public UILabel taskProcessLabel;
    /// <summary>
    /// 完成打钩提示
    /// </summary>
    public UISprite checkSprite;


    /// <summary>
    /// 任务跟踪者
    /// </summary>
    private BaseTaskWatcher mTaskWatcher;
    /// <summary>
    /// 目标任务类型
    /// </summary>
    private int mTargetType;


    /// <summary>
    /// 任务是否完成
    /// </summary>
    public bool IsComplete
    { 
        get 
        { 
            // With no watcher at all, the item counts as complete. Because the test is <=, a
            // target of 5 with current progress 5 is also complete.
            return (mTaskWatcher == null || (mTaskWatcher != null && mTaskWatcher.GetTargetProcess() <=
                mTaskWatcher.GetCurrentProcess()));
        } 
    }

    #region Control logics 
    /// <summary>
    /// 按照目标类型和数值进行重置
    /// </summary>
    /// <param name="targetType">目标类型：1 普通 武将  2 精英 武将</param>
    /// <param name="targetValue">数值</param>
    public void Reset(int targetType , int targetValue)
    {
        if (targetType == 1)//普通 武将
        {
            mTaskWatcher = TaskWatcherCreator.CreateTaskWatcher(TaskStatisticsTag.LEVEL_B_Hero,
                0, targetValue, OnProcessChanged);
        }
        else if (targetType == 2)//精英 武将
        {
            mTaskWatcher = TaskWatcherCreator.CreateTaskWatcher(TaskStatisticsTag.LEVEL_A_Hero,
                0, targetValue, OnProcessChanged);
        }
        else if(targetType == 3)//王朝 阶级
        {
            mTaskWatcher = TaskWatcherCreator.CreateTaskWatcher(TaskStatisticsTag.COURT_LEVEL, 0, 
                targetValue, OnProcessChanged);
        }

        // Any other type creates no watcher and keeps the previous one, but the title still
        // switches to the new type's key.
        mTargetType = targetType;

        UpdateTask();
    }

    /// <summary>
    /// 清理 事件
    /// </summary>
    public void CleanTask()
    {
        if (mTaskWatcher != null)
            mTaskWatcher.RemoveEventAfterTaskComplete();
    }


    void OnProcessChanged()
    {
        // The event fires before the display refresh, and again on every later change once the
        // target is met.
        if (IsComplete && Event_TaskComplete != null)
            Event_TaskComplete();

        UpdateTask();
    }


    void UpdateTask()
    { 
         /****** 更新目标文本 ********/
        taskTitleLabel.text = LocalizationTool.GetText("guide_target_" + mTargetType);

         /***** 更新 进度显示*****/
        if (mTaskWatcher != null)
        {
            // Example: current 3 with target 5 shows "3/5". At 5/5 the label is hidden and the
            // check sprite shown. Without a watcher, neither widget is touched.
            if (mTaskWatcher.GetTargetProcess() > mTaskWatcher.GetCurrentProcess())
            {
                //更新进度
                taskProcessLabel.gameObject.SetActive(true);
                checkSprite.gameObject.SetActive(false);
                taskProcessLabel.text = mTaskWatcher.GetCurrentProcess() + "/" + mTaskWatcher.GetTargetProcess() ;
            }
            else
            {
                taskProcessLabel.gameObject.SetActive(false);
                checkSprite.gameObject.SetActive(true);
            }
        }    
    }
    #endregion
}
