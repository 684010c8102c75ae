/// <summary>
/// 红包接受者
/// </summary>
public class MoneyPacketReceiver
{
    public int playerId;
    public string playerName;
    /// <summary>
    /// MoneyPacketGiver.SortReceiverList orders receivers by this value, larger values first.
    /// </summary>
    public long ReceivedTime;
    public int headIconId;
    public int vipLevel;
    public int gainedMoneyAmount;
}
