namespace COW
{
    /// <summary>
    /// The in-game survey asked of the player: the short one or the full one.
    /// </summary>
    public enum SurveyType
    {
        Simple,
        Advanced,
    }
}
