namespace COW
{
    /// <summary>
    /// Why the game server connection ended: it could not be made while loading the match, or it
    /// dropped during the match.
    /// </summary>
    public enum EMatchGameServerDisconnectType
    {
        MatchLoadConnectFail,
        MatchInGameDisconnected,
    }
}
