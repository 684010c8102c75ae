/*
 * Base for item icon components: each subclass overrides RefreshIcon to draw one
 * BaseAdaptedItemData, and UsedIconItemType stores which icon kind is in use, starting as nothing.
 */
using UnityEngine;

public class BaseIconItem : MonoBehaviour
{
    public enum IconItemType
    {
        nothing = -1,
        common = 0,
        soldier,
        hero,
        heroSoul,
        vipExp,
    };
	private IconItemType mItemType = IconItemType.nothing;

    public virtual void RefreshIcon(BaseAdaptedItemData pItem) { }

    public virtual IconItemType UsedIconItemType
    {
        get { return mItemType; }
        set { mItemType = value; }
    }
}
