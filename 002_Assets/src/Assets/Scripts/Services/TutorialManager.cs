/*
 * Holds the tutorial step as a table ID; it defaults lazily to the smallest ID in the tutorial
 * data and is replaced by InitSyncData from server progress. NextStep moves to the next larger
 * table ID, fires the before and after events around the change, and sends the new ID to the
 * server without waiting for the reply. Home button unlocking compares the current step with a
 * fixed threshold per button, plus a flag that can unlock the building button early. Any step at
 * or above Index_TutorialFinish counts as finished.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using SLGSanGuo.DataClass;
using UnityEngine;

/// <summary>
/// 新手引导：当前步骤 (TutorialData.ID)，按表的 ID 顺序前进，进度存到服务器 (tutorialUpdate)
/// 步骤ID 即下面的 Index_* ；Index_TutorialFinish 是最后一步，到达即引导完成
/// </summary>
public class TutorialManager
{
    #region 步骤 (values = TutorialData.ID)
    public const int Index_EnterName = 2;
    public const int Index_EnterBattle = 3;
    public const int Index_CaoCaoCome = 4;
    public const int Index_LiuBeiCome = 5;
    public const int Index_SunJianCome = 6;
    public const int Index_StartFightVSZhangJiao = 7;
    public const int Index_EndBattle = 8;
    public const int Index_UpgradeCity = 9;
    public const int Index_GotoBuilding = 10;
    public const int Index_StartBuildFarm = 11;
    public const int Index_SpeedUpBuildFarm = 12;
    public const int Index_GotoBuildingAgain = 13;
    public const int Index_StartBuildMill = 14;
    public const int Index_SpeedUpBuildMill = 15;
    public const int Index_StartBuildWoodField = 16;
    public const int Index_SpeedUpBuildWoodField = 17;
    public const int Index_StartBuildRockField = 18;
    public const int Index_SpeedUpBuildRockField = 19;
    public const int Index_GotoMyCity = 20;
    public const int Index_GotoPopulation = 21;
    public const int Index_DispatchFarmer = 22;
    public const int Index_DispatchMiller = 23;
    public const int Index_DispatchWooder = 24;
    public const int Index_DispatchRocker = 25;
    public const int Index_SaveDispatchWorker = 26;
    public const int Index_IntroStoreHouse = 27;
    public const int Index_GotoMyCityAgain = 28;
    public const int Index_UpgradeCityAgain = 29;
    public const int Index_ConfirmUpgradeCityAgain = 30;
    public const int Index_GotoHero = 31;
    public const int Index_GotoHeroDetail = 32;
    public const int Index_UpgradeHero = 33;
    public const int Index_GotoWorkshop = 34;
    public const int Index_ProduceBrick = 35;
    public const int Index_GotoArmy = 36;
    public const int Index_GotoZhuanJia = 37;
    public const int Index_AddZhuanJia = 38;
    public const int Index_SaveAddSoldier = 39;
    public const int Index_EnterChooseHero = 40;
    public const int Index_ChooseHero = 41;
    public const int Index_SaveChoosedHero = 42;
    public const int Index_QuitArmyInfo = 43;
    public const int Index_EnterAttackRobber = 44;
    public const int Index_AttackRobber = 45;
    public const int Index_GotoTask = 47;
    public const int Index_TutorialFinish = 48;

    /// <summary>主界面按钮 (MainUI.homeButtons: 建筑 人口 城市 军队 工坊 武将 商店) 在哪一步之后解锁</summary>
    private static readonly int[] homeButtonUnlockIndex =
    {
        Index_GotoBuilding, Index_GotoPopulation, Index_GotoMyCity, Index_GotoArmy, Index_GotoWorkshop, Index_GotoHero, Index_TutorialFinish - 1
    };
    #endregion

    private static TutorialManager instance;
    public static TutorialManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new TutorialManager();
            }
            return instance;
        }
    }

    public Action Event_BeforeIndexChange;
    public Action Event_AfterIndexChange;

    /// <summary>
    /// A value of -1 means not yet set. CurrentIndex fills it from the table on first read, so
    /// reading before InitSyncData fixes it at the first table step until InitSyncData overwrites
    /// it.
    /// </summary>
    private int currentIndex = -1;
    /// <summary>
    /// Unlocks button 0 before its step threshold passes. It is set by UnlockGoToBuilding, or by
    /// InitSyncData when saved progress is past Index_GotoBuilding, so a saved 12 keeps it unlocked
    /// and a saved 10 does not.
    /// </summary>
    private bool goToBuildingUnlocked;

    /// <summary>当前步骤；没有服务器进度时是表的第一步</summary>
    public static int CurrentIndex
    {
        get
        {
            if (Instance.currentIndex < 0)
            {
                Instance.currentIndex = FirstIndex();
            }
            return Instance.currentIndex;
        }
    }

    public static bool TutorialFinish
    {
        get { return CurrentIndex >= Index_TutorialFinish; }
    }

    /// <summary>
    /// 服务器保存的进度（tutorialUpdate 的 content：步骤ID）。空表示新玩家，从第一步开始
    /// </summary>
    public static void InitSyncData(string content)
    {
        int index;
        // Only a positive integer is accepted, and it is capped at Index_TutorialFinish: "60"
        // becomes 48, while "0", "-3", "abc" or empty start from the first table step.
        if (!string.IsNullOrEmpty(content) && int.TryParse(content, out index) && index > 0)
        {
            Instance.currentIndex = Math.Min(index, Index_TutorialFinish);
        }
        else
        {
            Instance.currentIndex = FirstIndex();
        }
        Instance.goToBuildingUnlocked = Instance.currentIndex > Index_GotoBuilding;
    }

    /// <summary>第一次进入主界面时：引导没完成就开始引导</summary>
    public static void CheckTutorial()
    {
        UISystem.Instance.mainUI.CheckHomeButtonUnlock();
        if (!TutorialFinish)
        {
            UISystem.Instance.tutorialUI.StartTutorial();
        }
    }

    /// <summary>进入下一步并保存进度；已在最后一步时只结束当前显示</summary>
    public static void NextStep()
    {
        TutorialManager manager = Instance;
        int from = CurrentIndex;
        int next = NextIndex(from);
        // Fires before the no-next-step check, so it runs on every call, including at the final
        // table ID where the index, the server and the after event are all left untouched.
        if (manager.Event_BeforeIndexChange != null)
        {
            manager.Event_BeforeIndexChange();
        }
        if (next <= from)
        {
            return;
        }
        manager.currentIndex = next;
        // The step is changed locally before the server replies; a failed save is only logged in
        // SaveCallback, and the local step is not rolled back.
        NetworkManager.UpdateTurtorialData(next.ToString(), SaveCallback);
        if (manager.Event_AfterIndexChange != null)
        {
            manager.Event_AfterIndexChange();
        }
    }

    /// <summary>已解锁的主界面按钮下标</summary>
    public static List<int> GetUnlockHomeButtonIndex()
    {
        List<int> ids = new List<int>();
        for (int i = 0; i < homeButtonUnlockIndex.Length; i++)
        {
            // Button i unlocks only once the step is strictly past its threshold. At step 21, the
            // thresholds 10, 21, 20, 36, 34, 31, 47 give buttons 0 and 2, because 21 is not past
            // 21. The last button's threshold of 47 means it unlocks only at 48.
            if (CurrentIndex > homeButtonUnlockIndex[i] || (i == 0 && Instance.goToBuildingUnlocked))
            {
                ids.Add(i);
            }
        }
        return ids;
    }

    /// <summary>玩家按了建筑按钮：建筑按钮解锁</summary>
    public static void UnlockGoToBuilding()
    {
        Instance.goToBuildingUnlocked = true;
        UISystem.Instance.mainUI.CheckHomeButtonUnlock();
    }

    #region 内部
    private static int FirstIndex()
    {
        TutorialDatas datas = DataManager.GetTutorialDatas();
        // Starts at Index_TutorialFinish, so with no data or an empty list the first step is
        // already the finish and TutorialFinish is true.
        int first = Index_TutorialFinish;
        if (datas != null)
        {
            foreach (TutorialData data in datas.list)
            {
                first = Math.Min(first, data.ID);
            }
        }
        return first;
    }

    /// <summary>表中比 from 大的最小ID，没有时返回 from</summary>
    private static int NextIndex(int from)
    {
        TutorialDatas datas = DataManager.GetTutorialDatas();
        int next = int.MaxValue;
        if (datas != null)
        {
            foreach (TutorialData data in datas.list)
            {
                if (data.ID > from && data.ID < next)
                {
                    next = data.ID;
                }
            }
        }
        // int.MaxValue means no larger ID was found. IDs need not be consecutive: with table IDs
        // 45 and 47, from 45 gives 47.
        return next == int.MaxValue ? from : next;
    }

    private static void SaveCallback(JsonObject data)
    {
        if (Convert.ToInt32(data["code"]) != NetworkManager.CODE_OK)
        {
            Debug.LogWarning("TutorialManager : tutorial progress not saved " + data);
        }
    }
    #endregion
}
