/// <summary>
/// 活动兑换项: 用一到两种物品兑换一种奖励, 有兑换次数上限.
/// </summary>
public class ActivityExchangeData
{
    public int exchangeId;
    public string name;
    public int rewardType;
    public int rewardId;
    public int rewardNum;
    /// <summary>
    /// Each source item is a type, id and count triple. The second triple is filled only for
    /// exchanges that take two items.
    /// </summary>
    public int sourceType1;
    public int sourceId1;
    public int sourceNum1;
    public int sourceType2;
    public int sourceId2;
    public int sourceNum2;
    /// <summary>
    /// The uses left are maxExchangeCount minus exchangeCount, so 3 of 5 leaves 2.
    /// </summary>
    public int exchangeCount;
    public int maxExchangeCount;
}
