// Stand-in for NGUI's UIFont: a bitmap font (its material) that can forward to a replacement font.
using UnityEngine;

/// <summary>
/// Material reads and writes pass down the replacement chain; shader flags check that material's
/// shader name.
/// </summary>
public class UIFont : MonoBehaviour
{
    [SerializeField] Material mMat;
    [SerializeField] UIFont mReplacement;

    public UIFont replacement
    {
        get { return mReplacement; }
        set
        {
            if (value == this) value = null;
            mReplacement = value;
        }
    }

    public Material material
    {
        get { return mReplacement != null ? mReplacement.material : mMat; }
        set
        {
            if (mReplacement != null) mReplacement.material = value;
            else mMat = value;
        }
    }

    public bool premultipliedAlphaShader { get { return ShaderNameHas("Premultiplied"); } }

    public bool packedFontShader { get { return ShaderNameHas("Packed"); } }

    bool ShaderNameHas(string part)
    {
        Material mat = material;
        return mat != null && mat.shader != null && mat.shader.name.Contains(part);
    }
}
