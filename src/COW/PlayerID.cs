namespace COW
{
    /// <summary>
    /// A player's id in a match: one byte on the wire. Ids up to MAXPLAYERID are players; higher
    /// entity ids are other entities. The offline player is LOCALPLAYER.
    /// </summary>
    public enum PlayerID : byte
    {
        LOCALPLAYER = 0,
        MAXPLAYERID = 127,
        INVALID = 255,
    }
}
