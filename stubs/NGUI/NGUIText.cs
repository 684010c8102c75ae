// Stand-in for NGUI's NGUIText: the shared settings a label hands over before printing, and a plain
// printer that lays one quad per character (no font glyphs: nothing is drawn).
using System.Text;
using UnityEngine;

public static class NGUIText
{
    public static UIFont bitmapFont;
    public static Object dynamicFont;
    public static Color tint = Color.white;
    public static bool enableEmoji = false;
    public static int fontSize = 16;
    public static int spacingX = 0;
    public static int spacingY = 0;
    public static float rectWidth = 1000000f;
    public static float rectHeight = 1000000f;
    public static int maxLines = 0;
    public static bool encoding = true;

    /// <summary>
    /// Skip a markup symbol ([ff0000], [-], [b], [url=...], [/url] …) at index; true when one was skipped.
    /// </summary>
    public static bool ParseSymbol(string text, ref int index)
    {
        if (index >= text.Length || text[index] != '[') return false;
        int end = text.IndexOf(']', index);
        if (end < 0) return false;
        string sym = text.Substring(index + 1, end - index - 1);
        bool known = sym == "-" || sym == "b" || sym == "/b" || sym == "i" || sym == "/i" || sym == "u" || sym == "/u"
            || sym == "s" || sym == "/s" || sym == "sub" || sym == "/sub" || sym == "sup" || sym == "/sup" || sym == "/c"
            || sym == "/url" || sym.StartsWith("url=") || sym.StartsWith("c") && sym.Length <= 1
            || ((sym.Length == 6 || sym.Length == 8) && IsHex(sym));
        if (!known) return false;
        index = end + 1;
        return true;
    }

    static bool IsHex(string s)
    {
        foreach (char c in s) if (!System.Uri.IsHexDigit(c)) return false;
        return true;
    }

    /// <summary>
    /// The text without its markup symbols (what the player sees).
    /// </summary>
    public static string StripSymbols(string text)
    {
        if (text == null || !encoding) return text;
        StringBuilder sb = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length; )
        {
            if (ParseSymbol(text, ref i)) continue;
            sb.Append(text[i++]);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Printed size of a text with the current settings: each character a square of fontSize.
    /// </summary>
    public static Vector2 CalculatePrintedSize(string text)
    {
        if (string.IsNullOrEmpty(text)) return Vector2.zero;
        string[] lines = StripSymbols(text).Split('\n');
        int count = maxLines > 0 ? Mathf.Min(maxLines, lines.Length) : lines.Length;
        float w = 0f;
        for (int i = 0; i < count; ++i) w = Mathf.Max(w, lines[i].Length * (fontSize + spacingX) - spacingX);
        return new Vector2(w, count * (fontSize + spacingY) - spacingY);
    }

    /// <summary>
    /// Print like Print. The printer (the game's EmojiPrinter) would record the emoji; no emoji markup is
    /// known to this stand-in, so every character prints as text.
    /// </summary>
    public static void PrintWithEmoji(string text, BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols, Transform trans, object printer)
    {
        Print(text, verts, uvs, cols);
    }

    /// <summary>
    /// Print the text as quads into verts/uvs/cols, one quad per visible character, lines going down.
    /// </summary>
    public static void Print(string text, BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
    {
        if (string.IsNullOrEmpty(text)) return;
        float x = 0f, y = 0f;
        int line = 0;
        Color32 c = tint;
        for (int i = 0; i < text.Length; )
        {
            if (encoding && ParseSymbol(text, ref i)) continue;
            char ch = text[i++];
            if (ch == '\n' || (x + fontSize > rectWidth && x > 0f))
            {
                if (maxLines > 0 && ++line >= maxLines) return;
                x = 0f;
                y -= fontSize + spacingY;
                if (ch == '\n') continue;
            }
            verts.Add(new Vector3(x, y - fontSize));
            verts.Add(new Vector3(x, y));
            verts.Add(new Vector3(x + fontSize, y));
            verts.Add(new Vector3(x + fontSize, y - fontSize));
            uvs.Add(Vector2.zero);
            uvs.Add(new Vector2(0f, 1f));
            uvs.Add(Vector2.one);
            uvs.Add(new Vector2(1f, 0f));
            for (int k = 0; k < 4; ++k) cols.Add(c);
            x += fontSize + spacingX;
        }
    }
}
