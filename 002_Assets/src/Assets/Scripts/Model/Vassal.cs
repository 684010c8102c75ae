/*
 * Models a player who pays tax to this city. Server-set fields describe the player, the tax level
 * and the start time. Tax rate, cap and accumulated amount are computed on each read from
 * VassalData and VIP data. Robber clearing is sent to the server, and the reply updates the robber
 * count and grants rewards.
 */
using System;
using SimpleJson;
using SLGSanGuo.DataClass;
using UnityEngine;

/// <summary>
/// 附属玩家(藩属): 向本城纳税, 税收按税率(每秒)累积到上限; 可能有盗贼骚扰.
/// </summary>
public class Vassal
{
    public Action Event_Robber_Killed;

    public int playerId;
    public string playerName;
    public int currrentLevel;
    public int headIcon;
    public int tBid;
    public long taxStartTime;       // 毫秒
    public int taxLevel;
    public ResourceId vassalResourceId;
    public int robberCount;
    public int lastTaxCount;
    public PlayerInfo playerInfo;

    /// <summary>
    /// Looked up by taxLevel on every access. It can be null, and callers then fall back to 0.
    /// </summary>
    private VassalData VassalData { get { return DataManager.GetVassalData(taxLevel); } }

    /// <summary>
    /// 每秒的税收(含VIP加成), 附属界面乘60显示为每分钟.
    /// </summary>
    public int TaxRate
    {
        get
        {
            VassalData data = VassalData;
            int count = 0;
            if (data != null)
            { data.ResourceIdToCount.TryGetValue((int)vassalResourceId, out count); }
            VipData vipData = DataManager.GetVipData(Player.Vip);
            return count + (vipData != null ? vipData.SubTaxSpeedPlus : 0);
        }
    }

    /// <summary>
    /// 税收存储上限(含VIP加成).
    /// </summary>
    public int MaxResourceCount
    {
        get
        {
            VassalData data = VassalData;
            VipData vipData = DataManager.GetVipData(Player.Vip);
            return (data != null ? data.MaxResource : 0) + (vipData != null ? vipData.SubTaxStorePlus : 0);
        }
    }

    /// <summary>
    /// 从开始征税到现在累积的税收.
    /// </summary>
    public int CurrentTaxCount
    {
        get
        {
            // taxStartTime is in milliseconds, so it is divided by 1000 before being subtracted.
            double seconds = GameSystem.GetCurrentServerTime() - taxStartTime / 1000d;
            if (seconds <= 0)
            { return 0; }
            // Rate times elapsed seconds, truncated and capped: rate 2 over 100.5 s gives 201, and
            // with a cap of 150 the result is 150.
            return Math.Min(MaxResourceCount, (int)(TaxRate * seconds));
        }
    }

    /// <summary>
    /// 帮附属城清除盗贼.
    /// </summary>
    public void KillVassalRobber()
    {
        if (robberCount <= 0)
        { return; }
        NetworkManager.KillVassalRebber(tBid, KillVassalRobberCallback);
    }

    private void KillVassalRobberCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("KillVassalRobberCallback --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK != code)
        { return; }
        object value = null;
        // A reply without robberNum sets the count to 0.
        robberCount = data.TryGetValue("robberNum", out value) ? Convert.ToInt32(value) : 0;
        if (data.TryGetValue("reward", out value))
        { ItemHelper.ReceiveItems(value as JsonObject, true, false); }
        if (Event_Robber_Killed != null)
        { Event_Robber_Killed(); }
    }
}
