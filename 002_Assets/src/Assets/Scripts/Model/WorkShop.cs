/*
 * Lets the player produce equipment on the client before the server agrees. ProduceEquip moves
 * materials into equipment at once through the GameSystem counts and keeps the net amount per
 * equipment in newEquips. UploadNewEquipToServer moves that tally into uploadingEquips and sends
 * it with NetworkManager.MakeEquipment. On success the server counts overwrite the local ones; on
 * failure the batch is reversed. InitEventRegister hooks ClearNewEquips to re-entering the game,
 * which drops pending tallies and bumps uploadGeneration so replies to older uploads are treated
 * as stale.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;

/// <summary>
/// 工坊: 在本地先生产装备(扣原料, 加装备), 确认后一起提交服务器(makeEquipment), 取消则还原.
/// </summary>
public class WorkShop
{
    private static WorkShop instance;
    public static WorkShop Instance
    {
        get
        {
            if (instance == null)
            { instance = new WorkShop(); }
            return instance;
        }
    }

    /// <summary>
    /// Raised with the equipment id after each ProduceEquip call that really changes a count.
    /// </summary>
    public Action<ResourceId> Event_EquipCountChanged;

    /// <summary>
    /// 尚未提交的新装备: 装备ID → 数量.
    /// </summary>
    public Dictionary<ResourceId, int> newEquips = new Dictionary<ResourceId, int>();

    /// <summary>
    /// Copy of newEquips taken when uploading, reversed if the server rejects it; null when nothing
    /// is in flight or the reply is stale.
    /// </summary>
    private Dictionary<ResourceId, int> uploadingEquips;

    /// <summary>
    /// Captured when sending and compared in the reply, so a reply sent before ClearNewEquips ran
    /// does not reverse anything.
    /// </summary>
    private int uploadGeneration;

    public void InitEventRegister()
    {
        // Removing first keeps repeated calls from subscribing ClearNewEquips twice.
        GameSystem.Instance.Event_ReenterGame_Finished -= ClearNewEquips;
        GameSystem.Instance.Event_ReenterGame_Finished += ClearNewEquips;
    }

    /// <summary>
    /// 本地生产amount个装备(负数为撤销尚未提交的生产).
    /// </summary>
    public void ProduceEquip(ResourceId equipId, int amount, out Resource equip)
    {
        equip = null;
        // An unknown equipment id leaves equip null, and a zero amount does nothing; in both cases
        // the counts stay unchanged.
        if (!GameSystem.Resources.TryGetValue(equipId, out equip) || amount == 0)
        { return; }
        int pending = 0;
        newEquips.TryGetValue(equipId, out pending);
        // A negative amount can undo only what is still pending: pending 3 and amount -5 become
        // amount -3, so no more is given back than was produced here.
        if (pending + amount < 0)
        { amount = -pending; }
        if (amount == 0)
        { return; }

        // Using d1 as a resource id and d2 as the count per unit, producing 2 with a recipe of 5
        // wood removes 10 wood and adds 2 equipment; a negative amount gives the materials back.
        ChangeEquip(equip, amount);
        // Zero entries are removed so that newEquips.Count == 0 in UploadNewEquipToServer means
        // there is nothing to send.
        if (pending + amount == 0)
        { newEquips.Remove(equipId); }
        else
        { newEquips[equipId] = pending + amount; }

        if (Event_EquipCountChanged != null)
        { Event_EquipCountChanged(equipId); }
    }

    /// <summary>
    /// 撤销所有尚未提交的生产.
    /// </summary>
    public void CancelProduceEquip()
    {
        // Each pending amount is reversed through ChangeEquip, so the materials come back before
        // the tally is cleared.
        foreach (KeyValuePair<ResourceId, int> pair in newEquips)
        { ChangeEquip(GameSystem.Resources[pair.Key], -pair.Value); }
        newEquips.Clear();
    }

    public void UploadNewEquipToServer()
    {
        if (newEquips.Count == 0)
        { return; }
        // A copy is sent so that equipment produced while waiting lands in the emptied newEquips
        // and is not sent twice.
        uploadingEquips = new Dictionary<ResourceId, int>(newEquips);
        newEquips.Clear();
        Dictionary<ResourceId, int> batch = uploadingEquips;
        int generation = uploadGeneration;
        NetworkManager.MakeEquipment(uploadingEquips, d =>
        {
            // If ClearNewEquips ran since sending, uploadingEquips becomes null and a failed reply
            // reverses nothing.
            uploadingEquips = generation == uploadGeneration ? batch : null;
            HandleMakeEquipmentFinish(d);
        });
    }

    private void HandleMakeEquipmentFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("WorkShop::HandleMakeEquipmentFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            List<ResourceId> synced = new List<ResourceId>();
            // Each returned equipment count replaces the local one, and its id is recorded as
            // overwritten.
            foreach (JsonObject equip in data["equipments"] as JsonArray)
            {
                ResourceId eid = (ResourceId)Convert.ToInt32(equip["eid"]);
                GameSystem.SetResourceCount(eid, Convert.ToInt32(equip["num"]));
                synced.Add(eid);
            }
            object newResources = null;
            if (data.TryGetValue("newResources", out newResources))
            {
                foreach (KeyValuePair<string, object> newRes in newResources as JsonObject)
                {
                    GameSystem.SetResourceCount((ResourceId)Convert.ToInt32(newRes.Key), Convert.ToInt32(newRes.Value));
                    synced.Add((ResourceId)Convert.ToInt32(newRes.Key));
                }
            }
            // Production made after this upload was sent is still in newEquips and was just
            // overwritten by server counts, so it is applied again.
            ResumeChangeAfterResourceSync(synced);
        }
        else if (uploadingEquips != null)
        {
            // 服务器拒绝: 还原本地生产
            foreach (KeyValuePair<ResourceId, int> pair in uploadingEquips)
            { ChangeEquip(GameSystem.Resources[pair.Key], -pair.Value); }
        }
        uploadingEquips = null;
    }

    /// <summary>
    /// 资源同步会用服务器数量覆盖本地, 把尚未提交的生产重新计入.
    /// </summary>
    public void ResumeChangeAfterResourceSync(List<ResourceId> syncedResourceIdList)
    {
        // Only ids that were overwritten are adjusted again, so ids that were not synced are not
        // counted twice. For example, 2 pending with a recipe of 5 wood and wood synced gives wood
        // -10.
        foreach (KeyValuePair<ResourceId, int> pair in newEquips)
        {
            Resource equip = GameSystem.Resources[pair.Key];
            if (syncedResourceIdList.Contains(pair.Key))
            { GameSystem.ChangeResourceCount(pair.Key, pair.Value); }
            foreach (var consume in equip.ResourceData.ConsumeResourceList)
            {
                if (syncedResourceIdList.Contains((ResourceId)consume.d1))
                { GameSystem.ChangeResourceCount((ResourceId)consume.d1, -pair.Value * consume.d2); }
            }
        }
    }

    private void ChangeEquip(Resource equip, int amount)
    {
        foreach (var consume in equip.ResourceData.ConsumeResourceList)
        { GameSystem.ChangeResourceCount((ResourceId)consume.d1, -amount * consume.d2); }
        GameSystem.ChangeResourceCount(equip.Id, amount);
    }

    /// <summary>
    /// Pending production is dropped without reversing the local counts, and the generation bump
    /// marks any upload still in flight as stale.
    /// </summary>
    private void ClearNewEquips()
    {
        newEquips.Clear();
        uploadingEquips = null;
        uploadGeneration++;
    }
}
