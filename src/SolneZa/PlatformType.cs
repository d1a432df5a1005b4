namespace SolneZa
{
    /// <summary>
    /// The identity a player logs in with: the device itself (guest) or a Facebook account.
    /// </summary>
    public enum PlatformType
    {
        Unknown,
        Guest,
        Facebook,
    }
}
