namespace COW
{
    /// <summary>
    /// How the HUD count down looks: plain, before a respawn, or at the end of the match.
    /// </summary>
    public enum EUICountDownStyle
    {
        Default,
        Respawn,
        GameOver,
    }
}
