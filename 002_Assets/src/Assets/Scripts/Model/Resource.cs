/*
 * Base model for a counted game resource. It holds the count, the net production rate, the unlock
 * state, the building and worker that produce it, and links to the resources it is made from or
 * used for. Members are virtual so agent subclasses built with the protected constructor can serve
 * hero souls, props and other items through the same interface. Count and rate events fire only on
 * a real change, and the unlock event only on false to true.
 */
using System;
using System.Collections.Generic;
using SLGSanGuo.DataClass;
using UnityEngine;

/// <summary>
/// 资源(粮食, 木材, 装备, 钻石...). 英魂, 道具, 兵种, 平民和体力通过ResourceAgentForXxx当作资源使用.
/// </summary>
public class Resource
{
    public Action<Resource> Event_CountChanged;
    public Action<Resource> Event_ProduceRateChanged;
    public Action<Resource> Event_Unlocked;

    // 生产此资源消耗的资源和数量 / 以此资源为原料的资源
    public List<ResourceId> fromResourceIdList = new List<ResourceId>();
    /// <summary>
    /// Each amount list is parallel to its id list: the amount at index i belongs to the resource
    /// id at index i.
    /// </summary>
    public List<int> fromResourceAmountList = new List<int>();
    public List<ResourceId> toResourceIdList = new List<ResourceId>();
    public List<int> toResourceAmountList = new List<int>();

    private ResourceId id;
    private ResourceData resourceData;
    private int resourceCount;
    private int produceRate;
    private bool unlocked = true;
    /// <summary>
    /// Set from outside this class; stays null until assigned.
    /// </summary>
    private Building building;
    private Worker worker;

    /// <summary>
    /// 供ResourceAgentForXxx使用.
    /// </summary>
    protected Resource()
    {
    }

    /// <summary>
    /// Unlock state comes from GameSystem.equipUnlockTable. With no table, every resource starts
    /// unlocked; an id listed in the table starts locked until Unlocked is set true.
    /// </summary>
    public Resource(ResourceId whichId)
    {
        id = whichId;
        resourceData = DataManager.GetResourceData((int)whichId);
        // 装备随城市等级解锁(GameSystem.ResourceUnlockState), 其余资源一开始就可用
        unlocked = GameSystem.equipUnlockTable == null || !GameSystem.equipUnlockTable.ContainsKey(whichId);
    }

    public virtual ResourceId Id
    {
        get { return id; }
        set { id = value; }
    }

    /// <summary>
    /// 资源解锁状态. 由未解锁变为解锁时触发Event_Unlocked.
    /// </summary>
    public virtual bool Unlocked
    {
        get { return unlocked; }
        set
        {
            bool oldUnlocked = unlocked;
            unlocked = value;
            if (unlocked && !oldUnlocked && Event_Unlocked != null)
            { Event_Unlocked(this); }
        }
    }

    /// <summary>
    /// 资源个数.
    /// </summary>
    public virtual int ResourceCount
    {
        // Read-only; the count changes only through SetCount, which subclasses can override.
        get { return resourceCount; }
    }

    /// <summary>
    /// 生产速度, 每分钟的净产量(GameSystem.ComputeRealProduceRate).
    /// </summary>
    public virtual int ProduceRate
    {
        get { return produceRate; }
        set
        {
            int oldRate = produceRate;
            produceRate = value;
            if (oldRate != produceRate && Event_ProduceRateChanged != null)
            { Event_ProduceRateChanged(this); }
        }
    }

    public virtual ResourceData ResourceData
    {
        get { return resourceData; }
    }

    /// <summary>
    /// 生产此资源的建筑.
    /// </summary>
    public virtual Building Building
    {
        get { return building; }
        set { building = value; }
    }

    /// <summary>
    /// 生产此资源的工人.
    /// </summary>
    public virtual Worker Worker
    {
        get { return worker; }
        set { worker = value; }
    }

    public virtual string NameText
    { get { return LocalizationTool.GetText(string.Format("resource_name_{0}", (int)Id)); } }

    public virtual string DescriptionText
    { get { return LocalizationTool.GetText(string.Format("resource_description_{0}", (int)Id)); } }

    public virtual string SpriteNameText
    {
        get
        {
            // Falls back to a name built from the id, so id 3 gives resource_3. It uses the
            // virtual Id, so subclasses get their own key.
            if (resourceData != null && !string.IsNullOrEmpty(resourceData.Image))
            { return resourceData.Image; }
            return string.Format("resource_{0}", (int)Id);
        }
    }

    /// <summary>
    /// 修改资源个数, 个数变化时触发Event_CountChanged.
    /// </summary>
    public virtual void SetCount(int newCount)
    {
        int oldCount = resourceCount;
        resourceCount = newCount;
        // Setting the same count raises nothing.
        if (oldCount != resourceCount && Event_CountChanged != null)
        { Event_CountChanged(this); }
    }

    /// <summary>
    /// 使用资源. 普通资源没有使用效果, 道具等由ResourceAgentForXxx处理.
    /// </summary>
    public virtual void DoEffect(int amount = 1)
    {
        // The base version only logs, and the amount is ignored.
        Debug.LogWarning(string.Format("Resource.DoEffect : resource {0} can not be used", (int)Id));
    }
}
