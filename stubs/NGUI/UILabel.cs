// Stand-in for NGUI's UILabel: a widget holding a text and its font settings. The geometry hooks
// (OnFill, ApplyOffset, ApplyShadow, UpdateNGUIText) are there for UILabelWithEmoji; nothing is drawn.
using UnityEngine;

/// <summary>
/// Text is only cut by line count before it is measured and printed, while NGUI's UILabel also
/// wraps it to the label's width and shrinks or resizes it according to its overflow setting.
/// </summary>
public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Shadow,
        Outline,
        Outline8,
    }

    [SerializeField] protected UIFont mFont;
    [SerializeField] protected string mText = "";
    [SerializeField] protected int mFontSize = 16;
    [SerializeField] protected Effect mEffectStyle = Effect.None;
    [SerializeField] protected Color mEffectColor = Color.black;
    [SerializeField] protected Vector2 mEffectDistance = Vector2.one;
    [SerializeField] protected Color mGradientTop = Color.white;
    [SerializeField] protected Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);
    [SerializeField] protected int mSpacingX = 0;
    [SerializeField] protected int mSpacingY = 0;
    [SerializeField] protected int mMaxLineCount = 0;
    [SerializeField] protected bool mEncoding = true;

    string mProcessedText;
    Vector2 mCalculatedSize = Vector2.zero;
    bool mShouldBeProcessed = true;

    #region Properties

    public string text
    {
        get { return mText; }
        set
        {
            if (value == null) value = "";
            if (mText == value) return;
            mText = value;
            shouldBeProcessed = true;
        }
    }

    protected bool shouldBeProcessed
    {
        get { return mShouldBeProcessed; }
        set
        {
            if (value)
            {
                mShouldBeProcessed = true;
                MarkAsChanged();
            }
            else
            {
                mShouldBeProcessed = false;
            }
        }
    }

    public bool isValid { get { return mFont != null; } }

    public Effect effectStyle
    {
        get { return mEffectStyle; }
        set
        {
            if (mEffectStyle == value) return;
            mEffectStyle = value;
            shouldBeProcessed = true;
        }
    }

    public Color effectColor
    {
        get { return mEffectColor; }
        set
        {
            if (mEffectColor == value) return;
            mEffectColor = value;
            if (mEffectStyle != Effect.None) shouldBeProcessed = true;
        }
    }

    public Color gradientTop
    {
        get { return mGradientTop; }
        set
        {
            if (mGradientTop == value) return;
            mGradientTop = value;
            // The gradient colours are kept but never handed to NGUIText in this stub, so they do
            // not affect the print, unlike NGUI's UILabel.
            MarkAsChanged();
        }
    }

    public Color gradientBottom
    {
        get { return mGradientBottom; }
        set
        {
            if (mGradientBottom == value) return;
            mGradientBottom = value;
            MarkAsChanged();
        }
    }

    public int spacingX
    {
        get { return mSpacingX; }
        set
        {
            if (mSpacingX == value) return;
            mSpacingX = value;
            shouldBeProcessed = true;
        }
    }

    /// <summary>
    /// The text as it is printed: cut to the maximum line count.
    /// </summary>
    public string processedText
    {
        get
        {
            if (mShouldBeProcessed) ProcessText();
            return mProcessedText;
        }
    }

    public Vector2 printedSize
    {
        get
        {
            if (mShouldBeProcessed) ProcessText();
            return mCalculatedSize;
        }
    }

    #endregion

    void ProcessText()
    {
        mShouldBeProcessed = false;
        UpdateNGUIText();
        string txt = mText;
        if (mMaxLineCount > 0)
        {
            string[] lines = txt.Split('\n');
            if (lines.Length > mMaxLineCount) txt = string.Join("\n", lines, 0, mMaxLineCount);
        }
        mProcessedText = txt;
        mCalculatedSize = NGUIText.CalculatePrintedSize(txt);
    }

    /// <summary>
    /// Hand this label's settings to NGUIText before printing or measuring.
    /// </summary>
    public void UpdateNGUIText()
    {
        NGUIText.fontSize = mFontSize;
        NGUIText.spacingX = mSpacingX;
        NGUIText.spacingY = mSpacingY;
        NGUIText.rectWidth = mWidth;
        NGUIText.rectHeight = mHeight;
        NGUIText.maxLines = mMaxLineCount;
        NGUIText.encoding = mEncoding;
        NGUIText.tint = mColor;
        NGUIText.bitmapFont = mFont;
        // The dynamic font is always null here, so only a bitmap font reaches NGUIText; NGUI's
        // UILabel can also hand over a TrueType font.
        NGUIText.dynamicFont = null;
        SyncExtraInfoToNGUIText();
    }

    /// <summary>
    /// Subclasses hand over their own settings here.
    /// </summary>
    protected virtual void SyncExtraInfoToNGUIText()
    {
        NGUIText.enableEmoji = false;
    }

    public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
    {
        if (!isValid) return;
        int start = verts.size;
        Color col = color;
        col.a = finalAlpha;
        if (mFont != null && mFont.premultipliedAlphaShader) col = NGUITools.ApplyPMA(col);
        string txt = processedText;
        UpdateNGUIText();
        NGUIText.tint = col;
        NGUIText.Print(txt, verts, uvs, cols);
        NGUIText.bitmapFont = null;
        NGUIText.dynamicFont = null;
        ApplyOffset(verts, start);
        if (mEffectStyle != Effect.None)
        {
            float x = mEffectDistance.x, y = mEffectDistance.y;
            int end = verts.size;
            ApplyShadow(verts, uvs, cols, start, end, x, -y);
            if (mEffectStyle == Effect.Outline || mEffectStyle == Effect.Outline8)
            {
                float[] dirs = mEffectStyle == Effect.Outline8
                    ? new float[] { -x, y, x, y, -x, -y, -x, 0f, x, 0f, 0f, y, 0f, -y }
                    : new float[] { -x, y, x, y, -x, -y };
                for (int i = 0; i < dirs.Length; i += 2)
                {
                    start = end;
                    end = verts.size;
                    ApplyShadow(verts, uvs, cols, start, end, dirs[i], dirs[i + 1]);
                }
            }
        }
        if (onPostFill != null) onPostFill(this, start, verts, uvs, cols);
    }

    /// <summary>
    /// Move the printed vertices from start on to the label's pivot; returns the offset.
    /// </summary>
    public Vector2 ApplyOffset(BetterList<Vector3> verts, int start)
    {
        Vector2 po = pivotOffset;
        float fx = Mathf.RoundToInt(Mathf.Lerp(0f, -mWidth, po.x));
        float fy = Mathf.RoundToInt(Mathf.Lerp(mHeight, 0f, po.y) + Mathf.Lerp(printedSize.y - mHeight, 0f, po.y));
        for (int i = start; i < verts.size; ++i)
        {
            verts.buffer[i].x += fx;
            verts.buffer[i].y += fy;
        }
        return new Vector2(fx, fy);
    }

    /// <summary>
    /// Copy the vertices start..end and turn the originals into the effect: moved by x/y, in the effect colour.
    /// </summary>
    public void ApplyShadow(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols, int start, int end, float x, float y)
    {
        Color c = mEffectColor;
        c.a *= finalAlpha;
        Color32 col = (mFont != null && mFont.premultipliedAlphaShader) ? NGUITools.ApplyPMA(c) : c;
        for (int i = start; i < end; ++i)
        {
            verts.Add(verts.buffer[i]);
            uvs.Add(uvs.buffer[i]);
            cols.Add(cols.buffer[i]);
            Vector3 v = verts.buffer[i];
            v.x += x;
            v.y += y;
            verts.buffer[i] = v;
            Color32 nc = col;
            nc.a = (byte)(cols.buffer[i].a * col.a / 255);
            cols.buffer[i] = nc;
        }
    }

    /// <summary>
    /// The [url=...] link of the text when the world position falls on the label, else null.
    /// </summary>
    public string GetUrlAtPosition(Vector3 worldPos)
    {
        Vector3[] c = worldCorners;
        if (worldPos.x < c[0].x || worldPos.x > c[2].x || worldPos.y < c[0].y || worldPos.y > c[2].y) return null;
        // Any point inside the label's corners gives the first [url=] link of the raw text, while
        // NGUI's UILabel returns the link around the character under that point.
        int i = mText.IndexOf("[url=");
        if (i < 0) return null;
        int end = mText.IndexOf(']', i);
        return end < 0 ? null : mText.Substring(i + 5, end - i - 5);
    }
}
