namespace SolneZa
{
    /// <summary>
    /// Short language codes, used in paths (Localization/en, Config/en/...) and sent to the
    /// servers.
    /// </summary>
    public static class LocLangConvert
    {
        private static readonly LocLang[] s_Langs =
        {
            LocLang.English, LocLang.TraditionalChinese, LocLang.SimplifiedChinese, LocLang.Thai, LocLang.Indonesia,
        };
        private static readonly string[] s_Abbrs = { "en", "zh-TW", "zh-CN", "th", "id" };

        /// <summary>
        /// Empty for None and eInvalid.
        /// </summary>
        public static string GetAbbr(LocLang lang)
        {
            for (int i = 0; i < s_Langs.Length; i++)
            {
                if (s_Langs[i] == lang)
                {
                    return s_Abbrs[i];
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Takes a code ("en", case ignored) or a language name ("English"); eInvalid otherwise.
        /// </summary>
        public static LocLang GetLocLang(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return LocLang.eInvalid;
            }
            name = name.Trim();
            for (int i = 0; i < s_Langs.Length; i++)
            {
                if (string.Equals(s_Abbrs[i], name, System.StringComparison.OrdinalIgnoreCase)
                    || string.Equals(s_Langs[i].ToString(), name, System.StringComparison.OrdinalIgnoreCase))
                {
                    return s_Langs[i];
                }
            }
            return LocLang.eInvalid;
        }
    }
}
