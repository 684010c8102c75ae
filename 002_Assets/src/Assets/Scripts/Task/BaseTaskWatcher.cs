/*
 * Task watchers report a current and a target progress value and call onTaskProcessChanged when
 * progress may have moved. BuildingLevelTaskWatcher measures a building's level against a target
 * level. It stays subscribed to that building until RemoveEventAfterTaskComplete is called.
 */
using System;
using UnityEngine;

public abstract class BaseTaskWatcher
{
    public Action onTaskProcessChanged = delegate { };

    protected BaseTaskWatcher()
    {

    }

    /// <summary>
    /// Gets the current process.
    /// </summary>
    public virtual int GetCurrentProcess()
    {
        // With the defaults of 0 current against 1 target, a watcher that overrides neither method
        // never reaches its target.
        return 0;
    }
    /// <summary>
    /// Gets the target process.
    /// </summary>
    /// <returns>The target process.</returns>
    public virtual int GetTargetProcess()
    {
        return 1;
    }
    public abstract void RemoveEventAfterTaskComplete();
}


public class BuildingLevelTaskWatcher : BaseTaskWatcher
{
    private Building mBuilding;
    private int mTargetLevel;

    public BuildingLevelTaskWatcher(int targetId, int targetValue, Action taskProcessChangedCallback)
    {
        mBuilding = GameSystem.Buildings[(BuildingId)targetId];
        mTargetLevel = targetValue;
        // Replaces the empty default delegate with the caller's callback.
        onTaskProcessChanged = taskProcessChangedCallback;

        // Subscribed here for the watcher's whole life; RemoveEventAfterTaskComplete undoes it.
        mBuilding.Event_LevelChanged += OnBuildingLevelChanged;
    }

    private void OnBuildingLevelChanged(Building whichBuilding)
    {
        onTaskProcessChanged();
    }
    public override int GetCurrentProcess()
    {
        return mBuilding.Level;
    }
    public override int GetTargetProcess()
    {
        return mTargetLevel;
    }
    public override void RemoveEventAfterTaskComplete()
    {
        mBuilding.Event_LevelChanged -= OnBuildingLevelChanged;
    }
}
