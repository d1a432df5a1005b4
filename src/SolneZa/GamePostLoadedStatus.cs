namespace SolneZa
{
    /// <summary>
    /// Where a loaded game stands before it counts as started: still waiting (Initial), able to show
    /// its scene (ReadyToShow) or done (Finished).
    /// </summary>
    public enum GamePostLoadedStatus
    {
        Initial,
        ReadyToShow,
        Finished,
    }
}
