namespace SolneZa
{
    /// <summary>
    /// Languages of the game's text. None means "not chosen yet" (the saved or default language
    /// is used); eInvalid is the answer for a name that is no language.
    /// </summary>
    public enum LocLang
    {
        eInvalid = -1,
        None = 0,
        English,
        TraditionalChinese,
        SimplifiedChinese,
        Thai,
        Indonesia,
    }
}
