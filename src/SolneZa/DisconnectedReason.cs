namespace SolneZa
{
    /// <summary>
    /// Why a session ended. Sent as one byte by a server that closes the session itself; a
    /// connection that simply drops is Unknown.
    /// </summary>
    public enum DisconnectedReason : byte
    {
        Unknown = 0,
        TimeOut = 1,
        ServerByeBye = 2,
        MultiLogin = 3,
        InvalidClientVersion = 4,
    }
}
