// Stand-in for NGUI's UITexture: a widget showing a whole texture.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;

    public Texture mainTexture
    {
        get { return mTexture; }
        set
        {
            if (mTexture != value)
            {
                mTexture = value;
                MarkAsChanged();
            }
        }
    }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        // Unlike NGUI, every sprite type takes the texture's size here, and odd sizes are not
        // rounded up.
        if (mTexture == null) return;
        width = mTexture.width;
        height = mTexture.height;
    }
}
