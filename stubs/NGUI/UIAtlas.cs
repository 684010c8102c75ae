// Stand-in for NGUI's UIAtlas: a named list of sprites and the material they are drawn with.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    [SerializeField] Material material;
    [SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
    [SerializeField] UIAtlas mReplacement;

    /// <summary>
    /// Another atlas this one forwards to (a reference atlas swapped for the loaded one).
    /// </summary>
    public UIAtlas replacement
    {
        get { return mReplacement; }
        set
        {
            if (value == this) value = null;
            mReplacement = value;
        }
    }

    /// <summary>
    /// The sprites (empty when the atlas's art is not shipped).
    /// </summary>
    public List<UISpriteData> spriteList
    {
        get { return mReplacement != null ? mReplacement.spriteList : mSprites; }
    }

    public Material spriteMaterial
    {
        get
        {
            if (mReplacement != null) return mReplacement.spriteMaterial;
            if (material == null) material = new Material(Shader.Find("Unlit/Transparent Colored"));
            return material;
        }
        set
        {
            if (mReplacement != null) mReplacement.spriteMaterial = value;
            else material = value;
        }
    }

    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (UISpriteData sd in spriteList)
        {
            if (sd.name == name) return sd;
        }
        return null;
    }
}
