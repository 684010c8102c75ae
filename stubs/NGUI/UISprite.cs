// Stand-in for NGUI's UISprite: a sprite of an atlas, by name.
using UnityEngine;

public class UISprite : UIBasicSprite
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName;

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set
        {
            if (mAtlas != value)
            {
                mAtlas = value;
                MarkAsChanged();
            }
        }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set
        {
            if (mSpriteName != value)
            {
                mSpriteName = value;
                MarkAsChanged();
            }
        }
    }

    /// <summary>
    /// The sprite's data in the atlas. A sprite without art (no atlas loaded, or an atlas whose art is not shipped: no
    /// sprite list) answers every name, with the widget's own size, and shows nothing.
    /// </summary>
    public UISpriteData GetAtlasSprite()
    {
        if (string.IsNullOrEmpty(mSpriteName)) return null;
        UISpriteData sd = mAtlas == null ? null : mAtlas.GetSprite(mSpriteName);
        if (sd == null && (mAtlas == null || mAtlas.spriteList.Count == 0))
        {
            sd = new UISpriteData();
            sd.name = mSpriteName;
            sd.width = mWidth;
            sd.height = mHeight;
        }
        return sd;
    }

    /// <summary>
    /// Size the widget to its sprite (simple and filled sprites, as NGUI).
    /// </summary>
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        if (mType != Type.Simple && mType != Type.Filled) return;
        UISpriteData sd = GetAtlasSprite();
        if (sd == null) return;
        width = sd.width;
        height = sd.height;
    }
}
