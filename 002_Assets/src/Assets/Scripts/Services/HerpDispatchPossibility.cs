/// <summary>
/// 武将能否派驻 (HeroDispatch.DiapatchPossibility 的结果)
/// </summary>
public static class HerpDispatchPossibility
{
    public const int dispatchable = 0;
    /// <summary>在家族队伍出征中/已完成、或在攻城中，不能派驻</summary>
    public const int undispatchable = 1;
}
