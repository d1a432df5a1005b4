namespace message
{
    /// <summary>
    /// How a game-server message is sent (the send option byte): Unreliable and Unsequenced go as
    /// single datagrams that may be lost; ReliableSequenced is resent until acknowledged and
    /// handed over in order.
    /// </summary>
    internal enum ChannelType : byte
    {
        Unreliable = 0,
        Unsequenced = 1,
        ReliableSequenced = 2,
    }
}
