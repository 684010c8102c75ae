/*
 * Draws an item as one atlas sprite at native size, then applies the item's scale and position
 * offset to this icon's own transform.
 */
using UnityEngine;

/// <summary>
/// 普通类型的图标.
/// </summary>
public class CommonIconItem : BaseIconItem
{
    /// <summary>对应的精灵.</summary>
    public UISprite iconSprite;
	
    /// <summary>刷新图标.</summary>
    public override void RefreshIcon(BaseAdaptedItemData pItem)
    {
        // A null item leaves the icon exactly as it was.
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
