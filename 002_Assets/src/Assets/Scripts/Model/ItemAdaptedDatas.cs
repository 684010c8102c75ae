/*
 * Gives items of different kinds one read-only shape that icon and cost UI can draw from. Each
 * subclass of BaseAdaptedItemData resolves its id against a GameSystem dictionary or a Player
 * static, and reports a sprite, atlas, display name, owned count and info dialog.
 * ItemHelper.CreateAdaptedItemData picks the subclass from the ItemType. Change notification is
 * opt-in: assigning Event_CountChanged makes the base class call a subclass hook that subscribes
 * to the underlying model's count event, and clearing it unsubscribes. Subclasses without such
 * hooks never raise Event_CountChanged.
 */
using UnityEngine;
using GOLib.ExtendType;

/// <summary>
/// 一些费用描述
/// </summary>
public abstract class BaseAdaptedItemData
{

    /// <summary>
    /// Stores the raw id and type. Subclasses cast ItemId to their own enum (ResourceId, PropId,
    /// HeroId, SoldierId) to look up the model.
    /// </summary>
    public BaseAdaptedItemData(int id, ItemType type)
    {
        mItemId = id;
        mItemType = type;
    }

    /// <summary>
    /// Does nothing by default, so a subclass that doesn't override it (such as
    /// NullAdaptedItemData) shows no dialog.
    /// </summary>
    public virtual void ShowInfoDialog()
    {

    }

    public ItemType ItemType
    {
        get { return mItemType; }
    }

    public int ItemId
    {
        get { return mItemId; }
    }

    /// <summary>
    /// The sprite name is looked up in Atlas. Hero and HeroSoul return a null Atlas, so their icons
    /// must find the sprite another way.
    /// </summary>
    public abstract string SpriteName
    {
        get;
    }

    public abstract UIAtlas Atlas
    {
        get;
    }

    public abstract string Name
    {
        get;
    }

    /// <summary>
    /// Returns an empty string unless overridden. Only Resource, Prop, Soldier and HeroSoul
    /// override it, filling the localized "current_own_" format with the owned count.
    /// </summary>
    public virtual string GetCurrentOwnText()
    {
        return "";
    }

    //很多情况下，5个格子里物品类型，图片尺寸等大小都不一样，就需要对iconitem进行缩放,或者偏移
    public virtual Vector3 IconScale
    {
        get
        {
            return Vector3.one;
        }
    }

    /// <summary>
    /// Added to the icon's position. Only SoldierAdaptedItemData returns a non-zero value, and only
    /// when its lookup succeeded.
    /// </summary>
    public virtual Vector3 IconPositionOffset
    {
        get
        {
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Owned amount as the subclass defines it: a stock count, a 0/1 ownership flag for heroes, or
    /// a Player level or value.
    /// </summary>
    public abstract int CurrentCount
    {
        get;
    }

    private int mItemId;
    private ItemType mItemType;

    /// <summary>
    /// Backing delegate for Event_CountChanged. It is protected so each subclass's model-event
    /// forwarder can invoke it.
    /// </summary>
    protected System.Action countChangedAction;

	/// <summary>
	/// Tracks whether the subclass subscription is active, so EnableEventListening and
	/// DisableEventListening run once per transition and never twice in a row.
	/// </summary>
	private bool mEventListened;
    /// <summary>
    /// The setter replaces the whole delegate, and a += or -= on this property reads, combines and
    /// writes back through it. Example: the first += makes the delegate non-null and subscribes
    /// once; a second += finds mEventListened true and subscribes nothing new; removing both
    /// handlers leaves null and unsubscribes once.
    /// </summary>
    public System.Action Event_CountChanged
    {
        get
        {
            return countChangedAction;
        }
        set
        {
            countChangedAction = value;
            if (countChangedAction != null && countChangedAction.GetInvocationList().Length > 0)
            {
                if (!mEventListened)
                {
                    EnableEventListening();
                    mEventListened = true;
                }
				
            }
            else 
            {
                if (mEventListened)
                {
                    DisableEventListening();
                    mEventListened = false;
                }
            }
        }
    }

    /// <summary>
    /// Hooks called by the setter above. The base versions do nothing, so types that don't override
    /// them (Hero, AP, Vip, VipExp, Null) never invoke countChangedAction.
    /// </summary>
    protected virtual void EnableEventListening()
    { }

    protected virtual void DisableEventListening()
    { }
}

/// <summary>
/// Adapter for ItemType.Resource, and also for YuanBao, which CreateAdaptedItemData routes here
/// too.
/// </summary>
public class ResourceAdaptedItemData : BaseAdaptedItemData
{
    public ResourceAdaptedItemData(int id, ItemType type) : base(id, type)
    {
        // On a failed lookup only a warning is logged and the object is still built. The null
        // checks in the event hooks below then skip subscribing.
        if (!GameSystem.Resources.TryGetValue((ResourceId)id, out mResource))
        {
            Debug.LogWarning("ResourceAdaptedItem : invalid Id : " + id);
        }
    }

    public override string SpriteName
    {
        get { return mResource.SpriteNameText; }
    }

    public override UIAtlas Atlas
    {
        get { return UISystem.staticAtlasDict[StaticAtlasEnum.Resource]; }
    }

    public override string Name
    {
        get { return mResource.NameText; }
    }

    public override void ShowInfoDialog()
    {
        UISystem.ShowResourceDescDialog(mResource);
    }

    public override string GetCurrentOwnText()
    {
        // Fills the localized "current_own_" format with the resource's live count, so the text is
        // current at each call.
        return string.Format(LocalizationTool.GetText("current_own_"), mResource.ResourceCount);
    }

    public override int CurrentCount
    {
        get
        {
            return mResource.ResourceCount;
        }
    }

    protected override void EnableEventListening()
    {
        if (mResource != null)
        {
            // Forwards every count change of this resource to countChangedAction.
            // DisableEventListening removes the same method, so the pair must stay symmetric.
            mResource.Event_CountChanged += OnResourceCountChanged;
        }
    }

    protected override void DisableEventListening()
    {
        if (mResource != null)
        {
            mResource.Event_CountChanged -= OnResourceCountChanged;
        }
    }

    /// <summary>
    /// The Resource argument is ignored. Listeners re-read CurrentCount themselves.
    /// </summary>
    private void OnResourceCountChanged(Resource r)
    { 
        if(countChangedAction!=null)
        {
            countChangedAction();
        }
    }

    private Resource mResource;
}

/// <summary>
/// Adapter for ItemType.Prop, looked up in GameSystem.Props by PropId.
/// </summary>
public class PropAdaptedItemData : BaseAdaptedItemData
{
    public PropAdaptedItemData(int id, ItemType type) : base(id, type)
    {
        if (!GameSystem.Props.TryGetValue((PropId)id, out mProp))
        {
            Debug.LogWarning("PropAdaptedItem : invalid Id : " + id);
        }
    }

    public override string SpriteName
    {
        get { return mProp.SpriteNameText; }
    }

    public override UIAtlas Atlas
    {
        get { return UISystem.staticAtlasDict[StaticAtlasEnum.Resource]; }
    }

    public override string Name
    {
        get { return mProp.NameText; }
    }

    public override void ShowInfoDialog()
    {
        // Props reuse the resource description dialog through the prop's Resource.
        UISystem.ShowResourceDescDialog(mProp.Resource);
    }

    public override string GetCurrentOwnText()
    {
        return string.Format(LocalizationTool.GetText("current_own_"), mProp.PropCount);
    }

    public override int CurrentCount
    {
        get
        {
            return mProp.PropCount;
        }
    }

    protected override void EnableEventListening()
    {
        if (mProp != null)
        {
            // Props expose their event as Event_Count_Changed, a different name from Resource's.
            // The forwarder below ignores the Prop argument in the same way.
            mProp.Event_Count_Changed += OnPropCountChanged;
        }
    }

    protected override void DisableEventListening()
    {
        if (mProp != null)
        {
            mProp.Event_Count_Changed -= OnPropCountChanged;
        }
    }

    private void OnPropCountChanged(Prop p)
    {
        if (countChangedAction != null)
        {
            countChangedAction();
        }
    }

    Prop mProp;
}

/// <summary>
/// Adapter for ItemType.Hero. It has no event hooks, so Event_CountChanged never fires for heroes.
/// </summary>
public class HeroAdaptedItemData : BaseAdaptedItemData
{
    public HeroAdaptedItemData(int id, ItemType type)
        : base(id, type)
    {
        if (!GameSystem.Heros.TryGetValue((HeroId)id, out mHero))
        {
            Debug.LogWarning("HeroAdaptedItem : invalid Id : " + id);
        }
    }

    public override string SpriteName
    {
        get { return mHero.SpriteNameText; }
    }

    public override UIAtlas Atlas
    {
        // A null atlas: the hero icon prefab is expected to resolve SpriteName on its own.
        get { return null; }
    }

    public override string Name
    {
        get { return mHero.NameText; }
    }

    public override void ShowInfoDialog()
    {
        UISystem.ShowHeroDescDialog(mHero);
    }

    public override Vector3 IconScale
    {
        get
        {
            return new Vector3(0.68f, 0.68f, 0.68f);
        }
    }

    public override int CurrentCount
    {
        get
        {
            // A hero is either owned or not, so the count is 1 when Gained and 0 otherwise.
            return mHero.Gained ? 1 : 0;
        }
    }

    Hero mHero;
}

/// <summary>
/// Adapter for ItemType.Soldier, looked up by SoldierId. Its count is the soldier's
/// PopulationCount.
/// </summary>
public class SoldierAdaptedItemData : BaseAdaptedItemData
{
    public SoldierAdaptedItemData(int id, ItemType type) : base(id, type)
    {
        if (!GameSystem.Soldiers.TryGetValue((SoldierId)id, out mSoldier))
        {
            Debug.LogWarning("SoldierAdaptedItem : invalid Id : " + id);
        }
        else
        {
            // The downward icon shift is set only when the soldier was found. On a failed lookup
            // mOffset keeps its zero default.
            mOffset = new Vector3(0f, -42f, 0f);
        }
    }

    public override string SpriteName
    {
        get { return mSoldier.SpriteNameText; }
    }

    public override UIAtlas Atlas
    {
        get { return UISystem.staticAtlasDict[StaticAtlasEnum.Person]; }
    }

    public override string Name
    {
        // Uses SimpleNameText, not NameText as the other adapters do.
        get { return mSoldier.SimpleNameText; }
    }

    public override void ShowInfoDialog()
    {
        UISystem.ShowSoldierDescDialog(mSoldier);
    }

    public override Vector3 IconPositionOffset
    {
        get
        {
            return mOffset;
        }
    }

    public override Vector3 IconScale
    {
        get
        {
            return new Vector3(0.75f, 0.75f, 0.75f);
        }
    }

    public override string GetCurrentOwnText()
    {
        return string.Format(LocalizationTool.GetText("current_own_"), mSoldier.PopulationCount);
    }

    public override int CurrentCount
    {
        get
        {
            return mSoldier.PopulationCount;
        }
    }

    Vector3 mOffset = Vector3.zero;
    Soldier mSoldier;
}

/// <summary>
/// Adapter for action points. It needs no lookup, so the id only reaches the base class.
/// </summary>
public class APAdaptedItemData : BaseAdaptedItemData
{
    public APAdaptedItemData(int id, ItemType type) : base(id, type)
    {

    }

    public override string SpriteName
    {
        get { return "game_ap"; }
    }

    public override UIAtlas Atlas
    {
        get { return UISystem.staticAtlasDict[StaticAtlasEnum.Resource]; }
    }

    public override string Name
    {
        get { return LocalizationTool.GetText("ap"); }
    }

    public override void ShowInfoDialog()
    {
        UISystem.ShowDialog(LocalizationTool.GetText("ap_description"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal);
    }

    public override int CurrentCount
    {
        get
        {
            // Reads Player.AP directly each time. With no event hooks, listeners are not told when
            // it changes.
            return Player.AP;
        }
    }
}

/// <summary>
/// Adapter for the VIP level, with a fixed sprite in the Main atlas and the literal name "VIP".
/// </summary>
public class VipAdaptedItemData : BaseAdaptedItemData
{
    public VipAdaptedItemData(int id, ItemType type) : base(id, type)
    {

    }

    public override string SpriteName
    {
        get
        {
            return "gift_bag_icon";
        }
    }

    public override UIAtlas Atlas
    {
        get
        {
            return UISystem.staticAtlasDict[StaticAtlasEnum.Main];
        }
    }

    public override string Name
    {
        get
        {
            return "VIP";
        }
    }

    public override void ShowInfoDialog()
    {
        UISystem.ShowDialog(LocalizationTool.GetText("vip_description"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal);
    }

    public override int CurrentCount
    {
        get
        {
            // The count is the player's current VIP level, not an item quantity.
            return Player.Vip;
        }
    }
}

/// <summary>
/// Adapter for VIP experience, read straight from Player.VipExp.
/// </summary>
public class VipExpAdaptedItemData : BaseAdaptedItemData
{
    public VipExpAdaptedItemData(int id, ItemType type) : base(id, type)
    {

    }

    public override string SpriteName
    {
        get { return "vip_exp"; }
    }

    public override UIAtlas Atlas
    {
        get { return UISystem.staticAtlasDict[StaticAtlasEnum.Resource]; }
    }

    public override string Name
    {
        get { return LocalizationTool.GetText("vip_exp"); }
    }

    public override void ShowInfoDialog()
    {
        UISystem.ShowDialog(LocalizationTool.GetText("vip_exp_description"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal);
    }

    public override Vector3 IconScale
    {
        get
        {
            // Enlarges the icon on x and y only. z stays 1.
            return new Vector3(1.2f, 1.2f, 1);
        }
    }

    public override int CurrentCount
    {
        get
        {
            return Player.VipExp;
        }
    }
}

/// <summary>
/// Adapter for hero souls. GameSystem.HeroSouls is keyed by HeroId, the same enum used for heroes.
/// </summary>
public class HeroSoulAdaptedItemData : BaseAdaptedItemData
{
    public HeroSoulAdaptedItemData(int id, ItemType type) : base(id, type)
    {
        if (!GameSystem.HeroSouls.TryGetValue((HeroId)id, out mHeroSoul))
        {

            Debug.LogWarning("HeroSoulAdaptedItemData : invalid Id : " + id);
        }
    }

    public override string SpriteName
    {
        get { return mHeroSoul.SpriteNameText; }
    }

    public override UIAtlas Atlas
    {
        get { return null; }
    }

    public override string Name
    {
        get { return mHeroSoul.NameText; }
    }

    public override void ShowInfoDialog()
    {
        // A hero soul shows the description dialog of the hero it belongs to.
        UISystem.ShowHeroDescDialog(mHeroSoul.Hero);
    }

    public override Vector3 IconScale
    {
        get
        {
            return new Vector3(0.68f, 0.68f, 0.68f);
        }
    }

    public override string GetCurrentOwnText()
    {
        return string.Format(LocalizationTool.GetText("current_own_"), mHeroSoul.Count);
    }

    public override int CurrentCount
    {
        get
        {
            return mHeroSoul.Count;
        }
    }

    /// <summary>
    /// Subscribes only when the soul was found, forwarding its count changes the same way as the
    /// Resource and Prop adapters.
    /// </summary>
    protected override void EnableEventListening()
    {
        if (mHeroSoul != null)
        {
            mHeroSoul.Event_Count_Changed += OnHeroSoulCountChanged;
        }
    }

    protected override void DisableEventListening()
    {
        if (mHeroSoul != null)
        {
            mHeroSoul.Event_Count_Changed -= OnHeroSoulCountChanged;
        }
    }

    private void OnHeroSoulCountChanged(HeroSoul h)
    {
        if (countChangedAction != null)
        {
            countChangedAction();
        }
    }

    private HeroSoul mHeroSoul;
}

/// <summary>
/// Fallback that CreateAdaptedItemData builds for any ItemType it doesn't handle, including
/// Contribution. It logs the numeric type and then shows a gift icon with an empty name, a zero
/// count and no dialog.
/// </summary>
public class NullAdaptedItemData : BaseAdaptedItemData
{
    public NullAdaptedItemData(int id, ItemType type)
        : base(id, type)
    {
        Debug.LogWarning("NullAdaptedItem : a NullAdaptedItem has been created, please check 'type', type :  " + System.Convert.ToInt32(type));
    }

    public override string SpriteName
    {
        get { return "gift_bag_icon"; }
    }

    public override UIAtlas Atlas
    {
        get { return UISystem.staticAtlasDict[StaticAtlasEnum.Main]; }
    }

    public override string Name
    {
        get { return string.Empty; }
    }

    public override void ShowInfoDialog()
    {

    }

    public override int CurrentCount
    {
        get
        {
            return 0;
        }
    }
}
