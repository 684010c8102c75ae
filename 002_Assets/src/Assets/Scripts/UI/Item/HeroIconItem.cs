/*
 * Shows a hero portrait, loaded by the item's sprite name into a texture, then places it with the
 * item's scale and position offset; a null item changes nothing.
 */
using UnityEngine;

/// <summary>
/// 英雄类型的图标.
/// </summary>
public class HeroIconItem : BaseIconItem
{
    public UITexture iconTexture;

    public override void RefreshIcon(BaseAdaptedItemData pItem)
    {
        if (pItem != null)
        {
            ArtResManager.LoadHeroImage(pItem.SpriteName, iconTexture, false);
			transform.localPosition = pItem.IconPositionOffset;
			transform.localScale = pItem.IconScale;
			transform.localPosition = pItem.IconPositionOffset;
		}
    }
}
