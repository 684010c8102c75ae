/*
 * Shows a head icon or hero image using two NGUI widgets. Setting HeadIconId translates the id
 * through HeadIconChoosingUI.TranslateHeadIconId into a sprite name, atlas, scale and type. It
 * then either loads a hero image into the texture or shows an atlas sprite sized by the scale.
 * Setting HeroId loads a hero image directly from the hero table entry. After each update, exactly
 * one of the sprite and texture objects is active.
 */
using System;
using UnityEngine;

/// <summary>
/// 本组件用于 俘虏营缩放显示的 单位图片 item
/// </summary>
public class HeadIconForScaleItem : MonoBehaviour 
{
    #region Member
    /// <summary>
    /// 图片精灵
    /// </summary>
    public UISprite iconSprite;
    /// <summary>
    /// 贴图
    /// </summary>
    public UITexture iconTexture;
    
    /// <summary>
    /// 头像id
    /// </summary>
    private int headIconId;
    /// <summary>
    /// 英雄的id 暂时部分地方会用头像id来代替英雄id 英雄图片名暂时都是一样的 3_5 这样的
    /// </summary>
    private int heroId;
    #endregion

    #region Interface
    /// <summary>
    /// API：头像id
    /// </summary>
    public int HeadIconId
    {
        get { return headIconId; }
        set
        {
            // Assigning the id redraws immediately, even if the value is unchanged.
            headIconId = value;

            UpdateIcon();
        }
    }

    public int HeroId
    {
        get { return heroId; }
        set
        {
            heroId = value;

            UpdateHeroIcon();
        }
    }

    /// <summary>
    /// 更新头像
    /// </summary>
    public void UpdateIcon()
    {
        int type;
        UIAtlas atlas;
        string spriteName;
        float scale;

        HeadIconChoosingUI.TranslateHeadIconId(headIconId,
            out spriteName, out atlas, out scale, out type);

        // Type 2, or any type without an atlas, takes the texture path, and the scale is passed to
        // the hero-image loader.
        if (type == 2 || atlas == null)
        {
            iconSprite.gameObject.SetActive(false);
            iconTexture.gameObject.SetActive(true);

            ArtResManager.LoadHeroImage(spriteName, iconTexture, true ,scale);
        }
        else
        {
            switch (type)
            {
                case 1:
                case 3:
                case 4:
                    {
                        iconSprite.gameObject.SetActive(true);
                        iconTexture.gameObject.SetActive(false);

                        iconSprite.atlas = atlas;
                        iconSprite.spriteName = spriteName;
                        // MakePixelPerfect first restores the sprite's native size, and the scale
                        // is applied afterwards. For example, 100×80 at scale 0.5 becomes 50×40.
                        // Convert.ToInt32 rounds halves to even, so 75×0.5 = 37.5 becomes 38.
                        iconSprite.MakePixelPerfect();

                        iconSprite.width = Convert.ToInt32(iconSprite.width * scale);
                        iconSprite.height = Convert.ToInt32(iconSprite.height * scale);
                    }
                    break;

                default:
                    {
                        iconSprite.gameObject.SetActive(true);
                        iconTexture.gameObject.SetActive(false);

                        iconSprite.atlas = atlas;
                        // An unknown type with an atlas falls back to the civilian worker's sprite
                        // in that atlas at native size, and a warning is logged.
                        iconSprite.spriteName = GameSystem.Workers[WorkerId.Civilian].SpriteNameText;
                        iconSprite.MakePixelPerfect();

                        Debug.LogWarning("HeadIconForScaleItem -> UpdateIcon : invalid 'type'");
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// 更新英雄图片
    /// </summary>
    public void UpdateHeroIcon()
    {
        iconSprite.gameObject.SetActive(false);
        iconTexture.gameObject.SetActive(true);
        // An id of 0 is replaced by 1000 and stored, so HeroId reads 1000 afterwards.
        if (heroId == 0)
            heroId = 1000;//默认 狮子雄狮 1000武将

        // The int is cast to the HeroId enum to index GameSystem.Heros, and that entry's sprite
        // name is loaded without a scale argument.
        ArtResManager.LoadHeroImage(GameSystem.Heros[(HeroId)heroId].SpriteNameText, iconTexture, true);
    }


    #endregion
}
