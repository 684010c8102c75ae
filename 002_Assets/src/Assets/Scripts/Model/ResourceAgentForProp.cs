/*
 * Presents a Prop as a Resource: the count, name, description and sprite are read live from the
 * prop, SetCount writes the prop's count and DoEffect is forwarded to it. A ResourceData record is
 * built once, with ID equal to the prop id + 60000, type 9, and the prop's quality and pickup
 * values. Count changes on the prop are re-raised as Event_CountChanged, with this agent as
 * sender.
 */
using System;
using SLGSanGuo.DataClass;

/// <summary>
/// Resource类和Prop类的桥梁.
/// </summary>
public class ResourceAgentForProp : Resource
{
    private Prop mProp;
	private ResourceData mResourceData;
    public ResourceAgentForProp(Prop pProp)
    {
        this.mProp = pProp;
		this.mProp.Event_Count_Changed += (a) => { if (Event_CountChanged != null) {Event_CountChanged(this);}};

		mResourceData = new ResourceData ();
		mResourceData.CityLevel = 0;
		// The ID, image and pickup fields are copied here and do not follow later changes to the
		// prop or to its Id.
		mResourceData.ID = Convert.ToInt32 (mProp.Id) + 60000;
		mResourceData.Image = mProp.SpriteNameText;
		mResourceData.PickupNum = mProp.PropData.PickupNum;
		mResourceData.PickupNumRange = mProp.PropData.PickupNumRange;
		mResourceData.PickupWeight = mProp.PropData.PickupWeight;
		mResourceData.Quality = mProp.PropData.Quality;
		mResourceData.ResourceRank = 0;
		mResourceData.ResourceType = 9;
		mResourceData.StoreHouseIndex = 0;
    }
    /// <summary>
    /// 关联的Prop类.
    /// </summary>
    /// <value>The prop.</value>
    public Prop Prop { get { return mProp; } }

    /// <summary>
    /// ResourceId + 60000 = PropId
    /// </summary>
    /// <value>The identifier.</value>
    public override ResourceId Id
    {
        get
        {
            return (ResourceId)(Convert.ToInt32(mProp.Id) + 60000);
        }
        set
        {
			// Prop 42 maps to resource 60042; setting the resource id subtracts 60000 and changes
			// the prop's own Id.
			mProp.Id = (PropId)(Convert.ToInt32(value) - 60000);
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
        // Writes are ignored.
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
            return mProp.PropCount;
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
        get { return mResourceData; }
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
            return mProp.NameText;
        }
    }

    public override string DescriptionText
    {
        get
        {
            return mProp.DescriptionText;
        }
    }
    public override string SpriteNameText
    {
        get
        {
            return  mProp.SpriteNameText;
        }
    }

    /// <summary>
    /// 修改资源个数.
    /// </summary>
    /// <param name="newCount">New count.</param>
    public override void SetCount(int newCount)
    {
        mProp.PropCount = newCount;
    }

    public override void DoEffect(int amount = 1)
    {
        // The only agent in this group whose DoEffect acts, passing the amount on to the prop.
        mProp.DoEffect(amount);
    }
}
