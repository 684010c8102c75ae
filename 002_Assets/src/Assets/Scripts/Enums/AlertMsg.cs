// AdjustNumberControl 的提示消息
public enum AlertMsg
{
    /// <summary>
    /// NoEvent is a second name for NoAlert, so both are 0. OK is therefore 1, and the rest count
    /// up in the order written, so inserting a member shifts every later value.
    /// </summary>
    NoAlert = 0,
    NoEvent = NoAlert,
    OK,
    AdjustNumberResumed,
    AdjustNumberUpgraded,
    NotReversibleAndBreak,
    InputReachLowerLimitAndDoNothing,
    InputReachLowerLimitButTransformed,
    InputReachUpperLimitAndDoNothing,
    InputReachUpperLimitButTransformed,
    OutputReachLowerLimitAndDoNothing,
    OutputReachLowerLimitButTransformed,
    OutputReachUpperLimitAndDoNothing,
    OutputReachUpperLimitButTransformed,
    MaxInputReachLowerLimitAndDoNothing,
    MaxInputReachUpperLimitAndDoNothing,
    MaxOutputReachLowerLimitAndDoNothing,
    MaxOutputReachUpperLimitAndDoNothing,
}
