using System;
using SLGSanGuo.DataClass;

/// <summary>
/// Resource类和Civilian类的桥梁.
/// </summary>
public class ResourceAgentForCivilian : Resource
{
    private string mSpriteName;
    public ResourceAgentForCivilian()
    {
        // Built once from the enum's integer value, giving "resource_" followed by that number.
        mSpriteName = string.Format("resource_{0}", Convert.ToInt32(ResourceId.Civilian));
    }

    /// <summary>
    /// 目前写固定值ResourceId.Civilian.
    /// </summary>
    /// <value>The identifier.</value>
    public override ResourceId Id
    {
        get
        {
            // Fixed Id; writes to it are discarded.
            return ResourceId.Civilian;
        }
        set
        {

        }
    }
    /// <summary>
    /// 资源解锁状态.
    /// </summary>
    /// <value><c>true</c> if unlocked; otherwise, <c>false</c>.</value>
    public override bool Unlocked
    {
        get
        {
            return true;
        }
        set
        {

        }
    }


    /// <summary>
    /// 资源个数.
    /// </summary>
    /// <value>The count.</value>
    public override int ResourceCount
    {
        get
        {
            // Count is always 0 and SetCount does nothing, so no amount is ever tracked through
            // this agent.
            return 0;
        }
    }

    /// <summary>
    /// 生产速度.每小时产出的量.
    /// </summary>
    /// <value>The produce rate.</value>
    public override int ProduceRate
    {
        get
        {
            return 0;
        }
        set
        {

        }
    }

    public override ResourceData ResourceData
    {
        get
        {
            // ResourceData is always null for civilians.
            return null;
        }
    }

    /// <summary>
    /// 绑定建筑.
    /// </summary>
    /// <value>The building.</value>
    public override Building Building { get {	return base.Building; } set { base.Building = value;} }

    /// <summary>
    /// 绑定Worker.
    /// </summary>
    /// <value>The worker.</value>
    public override Worker Worker { get { return base.Worker;} set {base.Worker = value;} }

    /// <summary>
    /// 资源名称.
    /// </summary>
    /// <value>The name text.</value>
    public override string NameText
    {
        get
        {
            // The name is read from the Civilian worker on every call, so it follows that worker's
            // text.
            return GameSystem.Workers[WorkerId.Civilian].NameText;
        }
    }

    public override string DescriptionText
    {
        get
        {
            return string.Empty;
        }
    }
    public override string SpriteNameText { get { return mSpriteName; } }

    /// <summary>
    /// 修改资源个数.
    /// </summary>
    /// <param name="newCount">New count.</param>
    public override void SetCount(int newCount)
    {

    }

    public override void DoEffect(int amount = 1)
    {

    }
}
