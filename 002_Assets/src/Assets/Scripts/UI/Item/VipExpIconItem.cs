/*
 * Draws a VIP experience item as one atlas sprite at native size, then applies the item's scale
 * and position offset to this icon's transform; a null item changes nothing.
 */
using UnityEngine;

/// <summary>
/// vip经验类型的图标.
/// </summary>
public class VipExpIconItem : BaseIconItem
{
    public UISprite iconSprite;
    public override void RefreshIcon(BaseAdaptedItemData pItem)
    {
        if (pItem != null)
        {
            iconSprite.atlas = pItem.Atlas;
            iconSprite.spriteName = pItem.SpriteName;
            iconSprite.MakePixelPerfect();
            transform.localScale = pItem.IconScale;
            transform.localPosition = pItem.IconPositionOffset;
        }
    }
}
