namespace COW
{
    /// <summary>
    /// Kinds of quick game messages (the GameMessageDef table's MsgType column, parsed by name):
    /// plain text, or a ping marking where to attack or retreat.
    /// </summary>
    public enum GameMessageType
    {
        Default,
        AttackPing,
        RetreatPing,
    }
}
