namespace COW
{
    /// <summary>
    /// Network status the top message bar shows.
    /// </summary>
    public enum ENetUIStatus
    {
        None,
        Connected,
        Disconnected,
        TryConnecting,
    }
}
