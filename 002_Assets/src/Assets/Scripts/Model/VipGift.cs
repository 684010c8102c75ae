/*
 * Holds one VIP level's gift and whether it has been taken. Setting Gained always raises
 * Event_Gained, even when the value does not change.
 */
using System;
using SLGSanGuo.DataClass;

/// <summary>
/// VIP等级礼包: 礼包内容(GiftData)与是否已领取.
/// </summary>
public class VipGift
{
    public Action Event_Gained;

    private int vipLevel;
    private GiftData giftData;
    private bool gained;

    public VipGift(int whichVipLevel)
    {
        vipLevel = whichVipLevel;
        VipData vipData = DataManager.GetVipData(vipLevel);
        // GiftData stays null when the level has no VipData or its GiftID is 0.
        if (vipData != null && vipData.GiftID != 0)
        { giftData = DataManager.GetGiftData(vipData.GiftID); }
    }

    public int VipLevel { get { return vipLevel; } }

    public GiftData GiftData { get { return giftData; } }

    public bool Gained
    {
        get { return gained; }
        set
        {
            gained = value;
            if (Event_Gained != null)
            { Event_Gained(); }
        }
    }
}
