// 活动奖励状态 (server numbers)
public enum ActivityState
{
    Wait = 0,
    Finish = 1,
    Received = 2,
}
