/*
 * Fills one receiver row. FamilyMoneyPacketContent pools these rows, and MoneyPacketGiverItem
 * positions and Resets them.
 */
using UnityEngine;

/// <summary>
/// 红包详情里的一个领取者：头像、VIP、名字、领到的元宝、领取时间
/// </summary>
public class MoneyPacketReceiverItem : MonoBehaviour
{
    public HeadIconForScaleItem headIconItem;
    public VipItem vipItem;
    public UILabel nameLabel;
    public UILabel amountLabel;
    public UILabel timeLabel;

    public void Reset(MoneyPacketReceiver receiver)
    {
        headIconItem.HeadIconId = receiver.headIconId;
        vipItem.VipLevel = receiver.vipLevel;
        nameLabel.text = receiver.playerName;
        amountLabel.text = receiver.gainedMoneyAmount.ToString();
        // ReceivedTime is in epoch milliseconds and is shown in local time as month/day
        // hour:minute.
        System.DateTime time = new System.DateTime(1970, 1, 1).ToLocalTime().AddMilliseconds(receiver.ReceivedTime);
        timeLabel.text = time.ToString("MM/dd HH:mm");
    }
}
