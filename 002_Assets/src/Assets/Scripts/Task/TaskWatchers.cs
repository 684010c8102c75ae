/*
 * Watches one task goal each, through a BaseTaskWatcher subclass that subscribes to a game event
 * in its constructor and calls the stored onTaskProcessChanged callback when that event fires.
 * Callers compare GetCurrentProcess with GetTargetProcess to judge completion, and must call
 * RemoveEventAfterTaskComplete to detach the handler. Some watchers cache the watched count and
 * call back only when it really changes, while others forward every event. TaskWatcherCreator
 * builds the right watcher from a task's target type, id and value.
 */
using System;
using SLGSanGuo.DataClass;
using UnityEngine;

#region 监视城池
/// <summary>
/// 城建等级任务监视器
/// </summary>
public class CityLevelTaskWatcher : BaseTaskWatcher
{
    private int mTargetLevel;

    public CityLevelTaskWatcher(int targetValue, Action onTaskProcessChangedCallback)
    {
        mTargetLevel = targetValue;
        onTaskProcessChanged = onTaskProcessChangedCallback;

        // Subscribing here keeps the watcher reachable from City.Instance until
        // RemoveEventAfterTaskComplete detaches it.
        City.Instance.Event_LevelChanged += OnCityLevelChanged;
    }

    /// <summary>
    /// Forwards every level-change event without comparing levels; GetCurrentProcess reads the live
    /// city level.
    /// </summary>
    private void OnCityLevelChanged()
    {
        onTaskProcessChanged();
    }

    public override int GetCurrentProcess()
    {
        return City.CityLevel;
    }

    public override int GetTargetProcess()
    {
        return mTargetLevel;
    }

    public override void RemoveEventAfterTaskComplete()
    {
        City.Instance.Event_LevelChanged -= OnCityLevelChanged;
    }
}
#endregion

#region 监视英雄
/// <summary>
/// 令主加入家族任务监视器
/// </summary>
public class JoinFamilyTaskWatcher : BaseTaskWatcher
{
    public JoinFamilyTaskWatcher( Action onTaskProcessChangedCallback )
    {
        onTaskProcessChanged = onTaskProcessChangedCallback;

        // Only the dismissed, lost and quit events are hooked, so these three are the only changes
        // that trigger the callback.
        Player.Instance.Event_FamilyDismissed += OnFamilyChanged;
        Player.Instance.Event_FamilyLost += OnFamilyChanged;
        Player.Instance.Event_FamilyQuited += OnFamilyChanged;
    }

    private void OnFamilyChanged()
    {
        onTaskProcessChanged();
    }

    public override int GetCurrentProcess()
    {
        // Gives 0 when FamilyId is 0 and 1 for any other id. With the fixed target of 1, the goal
        // is met whenever the player belongs to a family.
        return (Player.FamilyId == 0 ? 0 : 1);
    }

    public override int GetTargetProcess()
    {
        return 1;
    }

    public override void RemoveEventAfterTaskComplete()
    {
        Player.Instance.Event_FamilyDismissed -= OnFamilyChanged;
        Player.Instance.Event_FamilyLost -= OnFamilyChanged;
        Player.Instance.Event_FamilyQuited -= OnFamilyChanged;
    }
}

/// <summary>
/// 知名英雄数量任务监视器
/// </summary>
public class FamousHeroCountTaskWatcher : BaseTaskWatcher
{
    private int mFamousHeroCount;
    private int mTargetCount;

    public FamousHeroCountTaskWatcher(int targetValue, Action taskProcessChangedCallback)
    {
        mTargetCount = targetValue;

        // Counts gained heroes whose quality is above 2, so qualities 3 and up count. For example,
        // owning one quality-3 and one quality-2 hero gives 1.
        mFamousHeroCount = 0;
        foreach (var hero in GameSystem.Heros)
        {
            if (hero.Value.Gained == true && hero.Value.HeroData.Quality > 2)
                ++mFamousHeroCount;
        }

        onTaskProcessChanged = taskProcessChangedCallback;

        GameSystem.Instance.Event_OwnedHeroCountChanged += OnHeroGainedChanged;
    }

    private void OnHeroGainedChanged()
    {
        // Recounts every hero on each owned-hero event and calls back only when the total differs
        // from the cached one, so gaining a low-quality hero raises no callback.
        var oldNumber = mFamousHeroCount;
        mFamousHeroCount = 0;
        foreach (var hero in GameSystem.Heros)
        {
            if (hero.Value.Gained == true && hero.Value.HeroData.Quality > 2)
                ++mFamousHeroCount;
        }

        if (oldNumber != mFamousHeroCount)
            onTaskProcessChanged();
    }

    public override int GetCurrentProcess()
    {
        return mFamousHeroCount;
    }

    public override int GetTargetProcess()
    {
        return mTargetCount;
    }

    public override void RemoveEventAfterTaskComplete()
    {
        GameSystem.Instance.Event_OwnedHeroCountChanged -= OnHeroGainedChanged;
    }
}

/// <summary>
/// 除贡献、奖励、离家出走外的英雄数任务监视器
/// </summary>
public class HeroCountTaskWatcher : BaseTaskWatcher
{
    private int mLastHeroCount;
    private int mTargetCount;

    public HeroCountTaskWatcher(int targetValue, Action taskProcessChangedCallback)
    {
        mTargetCount = targetValue;

        // The owned-hero count at construction is cached and serves as the reported progress until
        // a change event brings a different value.
        mLastHeroCount = GameSystem.CurrentOwnedHeroCount;

        onTaskProcessChanged = taskProcessChangedCallback;

        GameSystem.Instance.Event_OwnedHeroCountChanged += OnOwnedHeroCountChanged;
    }

    private void OnOwnedHeroCountChanged()
    {
        // The callback fires only when the count really moved; the cache is updated first, so the
        // callback sees the new value through GetCurrentProcess.
        if (mLastHeroCount != GameSystem.CurrentOwnedHeroCount)
        {
            mLastHeroCount = GameSystem.CurrentOwnedHeroCount;
            onTaskProcessChanged();
        }
    }

    public override int GetCurrentProcess()
    {
        return mLastHeroCount;
    }

    public override int GetTargetProcess()
    {
        return mTargetCount;
    }

    public override void RemoveEventAfterTaskComplete()
    {
        GameSystem.Instance.Event_OwnedHeroCountChanged -= OnOwnedHeroCountChanged;
    }
}
#endregion

#region 监视部队
/// <summary>
/// 部队等级任务监视器
/// </summary>
public class ArmyLevelTaskWatcher : BaseTaskWatcher
{
    private int mTargetLevel;
    private Soldier mSoldier;

    public ArmyLevelTaskWatcher(int targetId, int targetValue, Action onTaskProcessChangedCallback)
    {
        // The soldier is fetched once by casting the target id to SoldierId; both the subscription
        // and the reported level use that same object.
        mSoldier = GameSystem.Soldiers[(SoldierId)targetId];
        mTargetLevel = targetValue;
        onTaskProcessChanged = onTaskProcessChangedCallback;

        mSoldier.Event_Level_Changed += OnSoldierLevelChanged;
    }

    private void OnSoldierLevelChanged()
    {
        onTaskProcessChanged();
    }

    /// <summary>
    /// Reports the soldier's display level, the same value Task_Old uses for its training-level
    /// progress.
    /// </summary>
    public override int GetCurrentProcess()
    {
        return mSoldier.DisplayLevel;
    }

    public override int GetTargetProcess()
    {
        return mTargetLevel;
    }

    public override void RemoveEventAfterTaskComplete()
    {
        mSoldier.Event_Level_Changed -= OnSoldierLevelChanged;
    }
}
#endregion

#region 监视资源
/// <summary>
/// 资源数量任务监视器
/// </summary>
public class ResourceTaskWatcher : BaseTaskWatcher
{
    private int mTargetCount;
    private Resource mResource;

    public ResourceTaskWatcher(int targetId, int TargetValue, Action onTaskProcessChangedCallback)
    {
        // The resource is looked up once by ResourceId; the event handler ignores its argument
        // because it is subscribed to this one resource only.
        mResource = GameSystem.Resources[(ResourceId)targetId];
        mTargetCount = TargetValue;
        onTaskProcessChanged = onTaskProcessChangedCallback;

        mResource.Event_CountChanged += OnResourceCountChanged;
    }

    private void OnResourceCountChanged(Resource whichResource)
    {
        onTaskProcessChanged();
    }

    public override int GetCurrentProcess()
    {
        return mResource.ResourceCount;
    }

    public override int GetTargetProcess()
    {
        return mTargetCount;
    }

    public override void RemoveEventAfterTaskComplete()
    {
        mResource.Event_CountChanged -= OnResourceCountChanged;
    }
}
#endregion

#region 监视城镇
/// <summary>
/// 勤王家族数量任务监视器
/// </summary>
public class VassalCountTaskWatcher : BaseTaskWatcher
{
    private int mTargetCount;

    public VassalCountTaskWatcher(int targetValue, Action onTaskProcessChangedCallback)
    {
        mTargetCount = targetValue;
        onTaskProcessChanged = onTaskProcessChangedCallback;
        // Forwards every sub-city count event; the current value is read live from
        // City.SubCityCount.
        City.Instance.Event_SubCityCountChanged += OnVassalCountChanged;
    }

    private void OnVassalCountChanged()
    {
        onTaskProcessChanged();
    }

    public override int GetCurrentProcess()
    {
        return City.SubCityCount;
    }

    public override int GetTargetProcess()
    {
        return mTargetCount;
    }

    public override void RemoveEventAfterTaskComplete()
    {
        City.Instance.Event_SubCityCountChanged -= OnVassalCountChanged;
    }
}
#endregion

#region 监视人口
/// <summary>
/// 分配人口数任务监视器
/// </summary>
public class AssignWorkerTaskWatcher : BaseTaskWatcher
{
    private int mTargetCount;
    private Population mPopulation;

    public AssignWorkerTaskWatcher(int targetId, int TargetValue, Action onTaskProcessChangedCallback)
    {
        // Looks up the worker group by WorkerId and reports its current population count as
        // progress.
        mPopulation = GameSystem.Workers[(WorkerId)targetId];
        mTargetCount = TargetValue;
        onTaskProcessChanged = onTaskProcessChangedCallback;

        mPopulation.Event_PopulationCountChanged += OnPopulationCountChanged;
    }

    private void OnPopulationCountChanged(Population whichPopulation)
    {
        onTaskProcessChanged();
    }

    public override int GetCurrentProcess()
    {
        return mPopulation.PopulationCount;
    }

    public override int GetTargetProcess()
    {
        return mTargetCount;
    }

    public override void RemoveEventAfterTaskComplete()
    {
        mPopulation.Event_PopulationCountChanged -= OnPopulationCountChanged;
    }
}
#endregion

#region 监视战斗
/// <summary>
/// 胜利战斗次数任务监视器
/// </summary>
public class InvadeCountTaskWatcher : BaseTaskWatcher
{
    private int mInvadeWinTimes;
    private int mTargetCount;

    public InvadeCountTaskWatcher(int targetValue, Action taskProcessChangedCallback)
    {
        mTargetCount = targetValue;
        // Starts from the player's current win count and afterwards takes the new number passed
        // with each change event.
        mInvadeWinTimes = Player.InvadeWinTimes;
        onTaskProcessChanged = taskProcessChangedCallback;

        Player.Instance.Event_InvadeWinTimesChanged += OnInvadeWinTimesChanged;
    }

    private void OnInvadeWinTimesChanged(int newNumber)
    {
        // Stores the event's number and calls back only if it differs from the previous one; for
        // example, 3 followed by 3 stays silent, while 3 followed by 4 calls back.
        var oldNumber = mInvadeWinTimes;
        mInvadeWinTimes = newNumber;
        if (oldNumber != mInvadeWinTimes)
            onTaskProcessChanged();
    }

    public override int GetCurrentProcess()
    {
        return mInvadeWinTimes;
    }

    public override int GetTargetProcess()
    {
        return mTargetCount;
    }

    public override void RemoveEventAfterTaskComplete()
    {
        Player.Instance.Event_InvadeWinTimesChanged -= OnInvadeWinTimesChanged;
    }
}

/// <summary>
/// 劫掠征服次数任务监视器
/// </summary>
public class RobberCountTaskWatcher : BaseTaskWatcher
{
    private int mRobberWinTimes;
    private int mTargetCount;

    public RobberCountTaskWatcher(int targetValue, Action taskProcessChangedCallback)
    {
        mTargetCount = targetValue;
        // Same caching pattern as the invade watcher, but fed by the robbery win count and its own
        // change event.
        mRobberWinTimes = Player.RobberWinTimes;
        onTaskProcessChanged = taskProcessChangedCallback;

        Player.Instance.Event_RobberWinTimesChanged += OnRobberWinTimesChanged;
    }

    private void OnRobberWinTimesChanged(int newNumber)
    {
        var oldNumber = mRobberWinTimes;
        mRobberWinTimes = newNumber;
        if (oldNumber != mRobberWinTimes)
            onTaskProcessChanged();
    }

    public override int GetCurrentProcess()
    {
        return mRobberWinTimes;
    }

    public override int GetTargetProcess()
    {
        return mTargetCount;
    }

    public override void RemoveEventAfterTaskComplete()
    {
        Player.Instance.Event_RobberWinTimesChanged -= OnRobberWinTimesChanged;
    }
}
#endregion

#region 监视行动
/// <summary>
/// 令主行动后遇到随机事件的计数任务监视器
/// </summary>
public class RandomEventTaskWatcher : BaseTaskWatcher
{
    private int mLastStrollCount;
    private int mTargetCount;

    public RandomEventTaskWatcher(int targetValue, Action taskProcessChangedCallback)
    {
        mTargetCount = targetValue;
        // The cached stroll count is used only to filter out events that bring no change.
        mLastStrollCount = Player.StrollCount;
        onTaskProcessChanged = taskProcessChangedCallback;

        Player.Instance.Event_StrollCountChanged += OnRandomEventCountChanged;
    }

    private void OnRandomEventCountChanged()
    {
        if (mLastStrollCount != Player.StrollCount)
        {
            mLastStrollCount = Player.StrollCount;
            onTaskProcessChanged();
        }
    }

    public override int GetCurrentProcess()
    {
        // Unlike the other caching watchers, progress is read live from Player.StrollCount rather
        // than from the cache.
        return Player.StrollCount;
    }

    public override int GetTargetProcess()
    {
        return mTargetCount;
    }

    public override void RemoveEventAfterTaskComplete()
    {
        Player.Instance.Event_StrollCountChanged -= OnRandomEventCountChanged;
    }
}
#endregion

#region TaskWatcher Creator
public class TaskWatcherCreator
{
    /// <summary>
    /// Target types 1 to 7 follow the same numbering as Task_Old's value functions, including
    /// building, famous heroes, army level, resource, sub-cities, city level and family. Types 8,
    /// 9, 10, 101 and 102 exist only here.
    /// </summary>
    public static BaseTaskWatcher CreateTaskWatcher(int pTargetType, int pTargetID, int pTargetValue, Action pTaskProcessChangedCallback)
    {
        BaseTaskWatcher watcher = null;

        // Each case subscribes to its event as it is constructed, so a watcher starts listening as
        // soon as it is created.
        switch (pTargetType)
        {
            case 1:
                watcher = new BuildingLevelTaskWatcher(pTargetID, pTargetValue, pTaskProcessChangedCallback);
                break;
            case 2:
                watcher = new FamousHeroCountTaskWatcher(pTargetValue, pTaskProcessChangedCallback);
                break;
            case 3:
                watcher = new ArmyLevelTaskWatcher(pTargetID, pTargetValue, pTaskProcessChangedCallback);
                break;
            case 4:
                watcher = new ResourceTaskWatcher(pTargetID, pTargetValue, pTaskProcessChangedCallback);
                break;
            case 5:
                watcher = new VassalCountTaskWatcher(pTargetValue, pTaskProcessChangedCallback);
                break;
            case 6:
                watcher = new CityLevelTaskWatcher(pTargetValue, pTaskProcessChangedCallback);
                break;
            case 7:
                watcher = new JoinFamilyTaskWatcher(pTaskProcessChangedCallback);
                break;
            case 8:
                watcher = new AssignWorkerTaskWatcher(pTargetID, pTargetValue, pTaskProcessChangedCallback);
                break;
            case 9:
                watcher = new RobberCountTaskWatcher(pTargetValue, pTaskProcessChangedCallback);
                break;
            case 10:
                watcher = new InvadeCountTaskWatcher(pTargetValue, pTaskProcessChangedCallback);
                break;
            case 101:
                watcher = new RandomEventTaskWatcher(pTargetValue, pTaskProcessChangedCallback);
                break;
            case 102:
                watcher = new HeroCountTaskWatcher(pTargetValue, pTaskProcessChangedCallback);
                break;
        }

        // Any target type without a case returns null, and no event is subscribed for it.
        return watcher;
    }
}
#endregion
