namespace SolneZa
{
    /// <summary>
    /// Property bits of the match model (COW.UIModelMatch's PropID_* values); ALL is the bit
    /// below them, meaning every property at once.
    /// </summary>
    public enum EMATCH_DATA_TYPE : uint
    {
        ENM_MATCH_DATA_TYPE__ALL = 1u,
        ENM_MATCH_DATA_TYPE__TIME_MS = 2u,
    }
}
