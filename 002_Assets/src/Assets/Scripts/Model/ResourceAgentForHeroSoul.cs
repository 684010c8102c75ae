/*
 * Presents a HeroSoul as a Resource: the count, name and description are read live from the soul,
 * and SetCount writes back to it. A ResourceData record is built once in the constructor, with ID
 * equal to the hero id + 50000, type 101, and the soul's sprite name and hero quality. Count
 * changes on the soul are re-raised as Event_CountChanged, with this agent as sender.
 */
using System;
using SLGSanGuo.DataClass;

/// <summary>
/// Resource类和HeroSoul类的桥梁.
/// </summary>
public class ResourceAgentForHeroSoul : Resource
{
    private HeroSoul mHeroSoul;
    private ResourceData mResourceData;
    public ResourceAgentForHeroSoul(HeroSoul heroSoul)
    {
        this.mHeroSoul = heroSoul;
        // The soul's event argument is dropped; listeners receive this agent instead.
        this.mHeroSoul.Event_Count_Changed += (a) => { if (Event_CountChanged != null) {Event_CountChanged(this);}};

        mResourceData = new ResourceData();
        mResourceData.CityLevel = 0;
        // Copied once; a later change through the Id setter does not update ResourceData.ID.
        mResourceData.ID = System.Convert.ToInt32(mHeroSoul.Hero.Id) + 50000;
        mResourceData.Image = mHeroSoul.SpriteNameText;
        mResourceData.Quality = mHeroSoul.Hero.HeroData.Quality;
        mResourceData.ResourceRank = 0;
        mResourceData.ResourceType = 101;//101代表HeroSoul.
        mResourceData.StoreHouseIndex = 0;
    }

    public HeroSoul HeroSoul { get { return mHeroSoul; } set { mHeroSoul = value; } }

    /// <summary>
    /// ResourceId + 50000 = HeroId
    /// </summary>
    /// <value>The identifier.</value>
    public override ResourceId Id
    {
        get
        {
            return (ResourceId)(System.Convert.ToInt32(mHeroSoul.Hero.Id) + 50000);
        }
        // Hero 123 maps to resource 50123; setting the resource id subtracts 50000 and writes the
        // result into the hero's Id.
        set
        {
            mHeroSoul.Hero.Id = (HeroId)(System.Convert.ToInt32(value) - 50000);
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
        // Writes are ignored; the resource always reports unlocked.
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
            return mHeroSoul.Count;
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
            return mHeroSoul.NameText;
        }
    }

    public override string DescriptionText
    {
        get
        {
            return mHeroSoul.DescriptionText;
        }
    }
    public override string SpriteNameText
    {
        get
        {
            // A constant sprite name, unlike ResourceData.Image, which holds the soul's own sprite
            // name.
            return "resource_9901";
        }
    }

    /// <summary>
    /// 修改资源个数.
    /// </summary>
    /// <param name="newCount">New count.</param>
    public override void SetCount(int newCount)
    {
        mHeroSoul.Count = newCount;
    }

    /// <summary>
    /// Has no effect for hero souls.
    /// </summary>
    public override void DoEffect(int amount = 1)
    {
        
    }
}
