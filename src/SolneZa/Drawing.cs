using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// Debug drawing for OnGUI: filled rectangles and one-pixel lines in screen pixels, made of
    /// GUI boxes over a plain one-pixel texture.
    /// </summary>
    public static class Drawing
    {
        private static Texture2D s_Pixel;
        private static GUIStyle s_Style;

        public static void DrawTexture(Rect rect, Color color)
        {
            if (s_Pixel == null)
            {
                s_Pixel = new Texture2D(1, 1);
                s_Style = new GUIStyle();
                s_Style.normal.background = s_Pixel;
            }
            s_Pixel.SetPixel(0, 0, color);
            s_Pixel.Apply();
            GUIStyle saved = GUI.skin.box;
            GUI.skin.box = s_Style;
            GUI.Box(rect, GUIContent.none);
            GUI.skin.box = saved;
        }

        /// <summary>A line in GUI.contentColor, one pixel wide, stepped a pixel at a time.</summary>
        public static void DrawLine(Vector2 from, Vector2 to)
        {
            Vector2 d = to - from;
            int steps = Mathf.Max(1, Mathf.CeilToInt(Mathf.Max(Mathf.Abs(d.x), Mathf.Abs(d.y))));
            for (int i = 0; i <= steps; i++)
            {
                float t = (float)i / steps;
                DrawTexture(new Rect(from.x + d.x * t, from.y + d.y * t, 1f, 1f), GUI.contentColor);
            }
        }
    }
}
