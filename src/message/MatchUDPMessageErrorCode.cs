namespace message
{
    /// <summary>
    /// Why the game server refused a join (S2C_RUDP_JoinMatch_Res.Reason, one byte); 0 admits.
    /// </summary>
    internal enum MatchUDPMessageErrorCode : byte
    {
        SUCCESS = 0,
        ERR_JOINMATCH_FAILED_ROOM_FULL = 2,
    }
}
