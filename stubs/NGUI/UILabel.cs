// Stand-in for NGUI's UILabel: a widget showing text. There are no font files, so text is measured
// on a plain model: a glyph is half the font size wide (a full-width CJK glyph the whole size), a
// line is one font size high, and NGUI colour tags ([rrggbb], [-]) take no room.
using System;
using System.Text;
using UnityEngine;

public class UILabel : UIWidget
{
    [SerializeField] string mText = string.Empty;
    [SerializeField] int mFontSize = 16;

    public string text
    {
        get { return mText; }
        set { mText = value ?? string.Empty; }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { mFontSize = Math.Max(1, value); }
    }

    /// <summary>
    /// Breaks text into lines of the label's width; true if it fits in height. When it does not,
    /// final holds the part that fits.
    /// </summary>
    public bool Wrap(string text, out string final, int height)
    {
        text = text ?? string.Empty;
        int maxLines = Math.Max(1, height / mFontSize);
        StringBuilder sb = new StringBuilder();
        int lines = 1;
        float x = 0f;
        for (int i = 0; i < text.Length; ++i)
        {
            int tag = TagLength(text, i);
            if (tag > 0)
            {
                sb.Append(text, i, tag);
                i += tag - 1;
                continue;
            }
            char c = text[i];
            float w = c == '\n' ? 0f : GlyphWidth(c);
            if (c == '\n' || (x + w > mWidth && x > 0f))
            {
                if (++lines > maxLines)
                {
                    final = sb.ToString();
                    return false;
                }
                sb.Append('\n');
                x = 0f;
                if (c == '\n')
                {
                    continue;
                }
            }
            sb.Append(c);
            x += w;
        }
        final = sb.ToString();
        return true;
    }

    float GlyphWidth(char c)
    {
        return c >= 0x2E80 ? mFontSize : mFontSize * 0.5f;
    }

    // Length of a colour tag ("[rrggbb]" or "[-]") starting at i, or 0.
    static int TagLength(string s, int i)
    {
        if (s[i] != '[')
        {
            return 0;
        }
        if (i + 2 < s.Length && s[i + 1] == '-' && s[i + 2] == ']')
        {
            return 3;
        }
        if (i + 7 < s.Length && s[i + 7] == ']')
        {
            for (int k = 1; k < 7; ++k)
            {
                if (!Uri.IsHexDigit(s[i + k]))
                {
                    return 0;
                }
            }
            return 8;
        }
        return 0;
    }
}
