/*
 * Presents a Soldier as a Resource: the count is the soldier's population, Unlocked follows the
 * soldier, and the sprite name is constant. A ResourceData record is built once, with ID equal to
 * the soldier id + 70000, type 102, and a quality derived from the id. Population changes are
 * re-raised as Event_CountChanged, with this agent as sender.
 */
using System;
using SLGSanGuo.DataClass;

/// <summary>
/// Resource类和Soldier类的桥梁.
/// </summary>
public class ResourceAgentForSoldier : Resource
{
    private Soldier mSoldier;
	private ResourceData mResourceData;
    public ResourceAgentForSoldier(Soldier soldier)
    {
        this.mSoldier = soldier;
        // Subscribed on the soldier given to the constructor; assigning the Soldier property later
        // moves neither this subscription nor the ResourceData.
        this.mSoldier.Event_PopulationCountChanged += (a) => { if (Event_CountChanged != null) {Event_CountChanged(this);}};

		mResourceData = new ResourceData ();
		mResourceData.CityLevel = 0;
		mResourceData.ID = Convert.ToInt32 (mSoldier.Id) + 70000;
		mResourceData.Image = mSoldier.SpriteNameText;

		int tmpQ = 1;
		// Quality is id / 1000 clamped to 1..3: id 2005 gives 2, 5001 gives 3 and 500 gives 1.
		tmpQ = Convert.ToInt32 (mSoldier.Id) / 1000;
		if (tmpQ > 3) {
			tmpQ = 3;
		}
		if (tmpQ < 1) {
			tmpQ = 1;
		}
		mResourceData.Quality = tmpQ;
		mResourceData.ResourceRank = 0;
		mResourceData.ResourceType = 102;
		mResourceData.StoreHouseIndex = 0;
    }
    /// <summary>
    /// 关联的Soldier.
    /// </summary>
    /// <value>The Soldier.</value>
    public Soldier Soldier { get { return mSoldier; } set { mSoldier = value; } }

    /// <summary>
    /// Resource.Id = Soldier.Id + 70000.
    /// </summary>
    /// <value>The identifier.</value>
    public override ResourceId Id
    {
        get
        {
            return (ResourceId)(Convert.ToInt32(mSoldier.Id) + 70000);
        }
        set
        {
            // Soldier 1001 maps to resource 71001; setting the resource id subtracts 70000 and
            // writes the result into the soldier's Id.
            mSoldier.Id = (SoldierId)(Convert.ToInt32(value) - 70000);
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
            return mSoldier.Unlocked;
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
            // The raw population, not clamped to MaxSoldierCount the way
            // BaseSoldierStorage.PopulationCount is.
            return mSoldier.PopulationCount;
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
            return mSoldier.NameText;
        }
    }
    public override string DescriptionText
    {
        get
        {
            return mSoldier.DescriptionText;
        }
    }
    public override string SpriteNameText
    {
        get
        {
            return "resource_soldier";
        }
    }

    /// <summary>
    /// 修改资源个数.
    /// </summary>
    /// <param name="newCount">New count.</param>
    public override void SetCount(int newCount)
    {
        // Writes the soldier's population directly.
        mSoldier.PopulationCount = newCount;
    }

    public override void DoEffect(int amount = 1)
    {
        
    }
}
