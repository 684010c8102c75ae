/*
 * Holds one red packet's sender details, message and claim state, along with the packet's
 * receivers. SortReceiverList reorders those receivers in place by ReceivedTime.
 */
using System.Collections.Generic;

/// <summary>
/// 红包的发送者
/// </summary>
public class MoneyPacketGiver
{
    public int playerId;
    public string playerName;
    public long time;
    public int headIconId;
    public int vipLevel;

    public int packetId;
    public string msg;

    public bool isSlefReceived;
    public bool canReceived;

    public int receivedMoneyPacketCount;
    public int totalMoneyPacketCount = 20;

    public List<MoneyPacketReceiver> receiverList = new List<MoneyPacketReceiver>();

    public void SortReceiverList()
    {
        receiverList.Sort(SortByTime);
    }

    /// <summary>
    /// Comparison for List.Sort that puts a larger ReceivedTime first. For times 5 and 9, the
    /// receiver at 9 comes before the one at 5.
    /// </summary>
    static int SortByTime(MoneyPacketReceiver a, MoneyPacketReceiver b)
    {
        if (a.ReceivedTime <= b.ReceivedTime)
        {
            return 1;
        }
        else
        {
            return -1;
        }
    }
}
