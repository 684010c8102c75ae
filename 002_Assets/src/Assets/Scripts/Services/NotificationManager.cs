/*
 * Keeps local notifications in a static list instead of system notifications. StartNotification
 * rebuilds the list with one entry per soldier still training, due after its remaining seconds.
 * CleanNotification either clears the whole list or drops only the entries whose time has passed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 本地推送通知。此平台没有系统通知：只保存已安排的通知
/// </summary>
public static class NotificationManager
{
    public class Notification
    {
        public string text;
        public DateTime fireTime;
    }

    private static List<Notification> scheduled = new List<Notification>();

    public static IList<Notification> Scheduled { get { return scheduled; } }

    /// <summary>离开游戏时安排通知：兵营训练完成</summary>
    public static void StartNotification()
    {
        // Cleared first, so leaving the game twice does not duplicate entries.
        scheduled.Clear();
        if (GameSystem.Instance == null || GameSystem.Soldiers == null)
        {
            return;
        }
        foreach (KeyValuePair<SoldierId, Soldier> pair in GameSystem.Soldiers)
        {
            // A soldier that is not training counts as 0 seconds and gets no notification.
            int seconds = pair.Value.IsTraining ? pair.Value.TrainingRemainingTime : 0;
            if (seconds > 0)
            {
                scheduled.Add(new Notification
                {
                    text = LocalizationTool.GetText("notification_army_train_finish"),
                    fireTime = DateTime.Now.AddSeconds(seconds)
                });
            }
        }
        Debug.Log("NotificationManager : scheduled " + scheduled.Count);
    }

    /// <summary>回到游戏时清除通知</summary>
    public static void CleanNotification(bool all)
    {
        if (all)
        {
            scheduled.Clear();
        }
        else
        {
            // Keeps the notifications that are still due in the future.
            scheduled.RemoveAll(n => n.fireTime <= DateTime.Now);
        }
    }
}
