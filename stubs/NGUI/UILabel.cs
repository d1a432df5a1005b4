// Stand-in for NGUI's UILabel: a widget showing text. There are no font files, so text is measured
// on a plain model: a glyph is half the font size wide (a full-width CJK glyph the whole size), a
// line is one font size high, and NGUI colour tags ([rrggbb], [-]) take no room.
using System;
using System.Text;
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Overflow
    {
        ShrinkContent,
        ClampContent,
        ResizeFreely,
        ResizeHeight,
    }

    [SerializeField] string mText = string.Empty;
    [SerializeField] int mFontSize = 16;

    /// <summary>ResizeFreely sizes the label to its text, ResizeHeight its height to the wrapped text.</summary>
    public Overflow overflowMethod = Overflow.ShrinkContent;

    public string text
    {
        get { return mText; }
        set
        {
            mText = value ?? string.Empty;
            FitToText();
        }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set
        {
            mFontSize = Math.Max(1, value);
            FitToText();
        }
    }

    void FitToText()
    {
        if (overflowMethod == Overflow.ResizeFreely)
        {
            string[] lines = mText.Split('\n');
            float widest = 0f;
            foreach (string line in lines)
            {
                widest = Math.Max(widest, Measure(line));
            }
            SetDimensions(Mathf.CeilToInt(widest), lines.Length * mFontSize);
        }
        else if (overflowMethod == Overflow.ResizeHeight)
        {
            string wrapped;
            WrapLines(mText, int.MaxValue, out wrapped);
            SetDimensions(mWidth, (wrapped.Split('\n').Length) * mFontSize);
        }
    }

    /// <summary>
    /// Breaks text into lines of the label's width; true if it fits in height. When it does not,
    /// final holds the part that fits.
    /// </summary>
    public bool Wrap(string text, out string final, int height)
    {
        int maxLines = Math.Max(1, height / mFontSize);
        return WrapLines(text ?? string.Empty, maxLines, out final);
    }

    bool WrapLines(string text, int maxLines, out string final)
    {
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

    float Measure(string line)
    {
        float w = 0f;
        for (int i = 0; i < line.Length; ++i)
        {
            int tag = TagLength(line, i);
            if (tag > 0)
            {
                i += tag - 1;
                continue;
            }
            w += GlyphWidth(line[i]);
        }
        return w;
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
