namespace COW
{
    /// <summary>
    /// Notice board a notice is posted on (sent to the service as its number): the public board of
    /// the big market or the board of a visited farm.
    /// </summary>
    public enum ENoticeType
    {
        BoardPublic = 0,
        BoardVisit = 1,
    }
}
