/// <summary>
/// 等待武将图片加载完成后要填充的 UITexture 及其参数
/// </summary>
public class TextureParam
{
    public UITexture tex;
    public bool needOriginSize;
    public float scale;

    /// <summary>
    /// Stores the three values as given, with no checks, so tex can be null here.
    /// </summary>
    public TextureParam(UITexture tex, bool needOriginSize, float scale)
    {
        this.tex = tex;
        this.needOriginSize = needOriginSize;
        this.scale = scale;
    }
}
