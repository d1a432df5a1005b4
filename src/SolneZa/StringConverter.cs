namespace SolneZa
{
    /// <summary>Text to numbers without exceptions: a text that is no number gives the default.</summary>
    public static class StringConverter
    {
        public static int ToInt(string text, int defaultValue)
        {
            int value;
            if (text != null && int.TryParse(text.Trim(), out value))
            {
                return value;
            }
            return defaultValue;
        }
    }
}
