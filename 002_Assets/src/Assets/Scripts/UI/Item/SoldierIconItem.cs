/*
 * Draws an item as one atlas sprite at native size. The item's scale goes on this icon's
 * transform, and its position offset goes on the separate scale child.
 */
using UnityEngine;

/// <summary>
/// 士兵类型的图标.
/// </summary>
public class SoldierIconItem : BaseIconItem
{
    public UISprite iconSprite;
    public Transform scale;
    public override void RefreshIcon(BaseAdaptedItemData pItem)
    {
        if (pItem != null)
        {
            iconSprite.atlas = pItem.Atlas;
            iconSprite.spriteName = pItem.SpriteName;
            iconSprite.MakePixelPerfect();
            transform.localScale = pItem.IconScale;
            // The offset moves the scale child, not this icon's own transform.
            scale.localPosition = pItem.IconPositionOffset;
        }
    }
}
