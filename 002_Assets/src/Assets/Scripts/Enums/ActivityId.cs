// 活动ID. values = activity ids of the server and the activity tables (Activity.SetDataDirty(1007) = hero level up)
public enum ActivityId
{
    OnlineReward = 1001,
    HeroLevelUp = 1007,
    DailyTask = 1008,
}
