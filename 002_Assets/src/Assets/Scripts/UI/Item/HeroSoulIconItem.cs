/*
 * Shows a hero-soul icon as the hero's portrait framed by highlight and background sprites chosen
 * by the hero's quality. The hero comes from the global hero table by id. If that id is absent,
 * the default portrait and the first frame pair are used. RefreshIcon reads the id from an item
 * and also applies the item's scale and offset; RefreshHeroSoulIcon takes the id directly and
 * leaves the transform alone.
 */
using UnityEngine;

public class HeroSoulIconItem : BaseIconItem
{
    /// <summary>英雄碎片高亮框.</summary>
    public UISprite soulHighlightSprite;

    /// <summary>英雄碎片的阴影背景.</summary>
    public UISprite soulBackgroundSprite;

    /// <summary>英雄头像.</summary>
    public UITexture heroTexture;

    private HeroId mHeroId;
    private Hero mHero;

    public override void RefreshIcon(BaseAdaptedItemData pItem)
    {
        //碎片的 basedata强转为Hero
        if (pItem == null) { return; }
        else
        {
            // The item's numeric id is used directly as a HeroId.
            mHeroId = (HeroId)pItem.ItemId;
            mHero = null;
            // A found hero picks frames by its 1-based quality, so quality 2 uses index 1 of each
            // sprite array.
            if (GameSystem.Heros.TryGetValue(mHeroId, out mHero))
            {
                ArtResManager.LoadHeroImage(GameSystem.Heros[mHeroId].SpriteNameText, heroTexture, false);
                soulHighlightSprite.spriteName = Constant.soulTopSpriteNameArray[mHero.HeroData.Quality - 1];
                soulBackgroundSprite.spriteName = Constant.soulBottomSpriteNameArray[mHero.HeroData.Quality - 1];
            }
            else
            {
                // An unknown id falls back to the default hero sprite and index 0 of both frame
                // arrays.
                ArtResManager.LoadHeroImage(ArtResManager.default_hero_sprite_name, heroTexture, false);
                soulHighlightSprite.spriteName = Constant.soulTopSpriteNameArray[0];
                soulBackgroundSprite.spriteName = Constant.soulBottomSpriteNameArray[0];
            }
            transform.localScale = pItem.IconScale;
            transform.localPosition = pItem.IconPositionOffset;
        }
    }

    /// <summary>刷新英雄碎片对应的图标.</summary>
    /// <param name="whichId">英雄Id.</param>
    public void RefreshHeroSoulIcon(HeroId whichId)
    {
        // Same lookup and fallback as RefreshIcon, but without touching scale or position.
        mHeroId = whichId;
        mHero = null;
        if (GameSystem.Heros.TryGetValue(mHeroId, out mHero))
        {
            ArtResManager.LoadHeroImage(GameSystem.Heros[mHeroId].SpriteNameText, heroTexture, false);
            soulHighlightSprite.spriteName = Constant.soulTopSpriteNameArray[mHero.HeroData.Quality - 1];
            soulBackgroundSprite.spriteName = Constant.soulBottomSpriteNameArray[mHero.HeroData.Quality - 1];
        }
        else
        {
            ArtResManager.LoadHeroImage(ArtResManager.default_hero_sprite_name, heroTexture, false);
            soulHighlightSprite.spriteName = Constant.soulTopSpriteNameArray[0];
            soulBackgroundSprite.spriteName = Constant.soulBottomSpriteNameArray[0];
        }
    }
}
