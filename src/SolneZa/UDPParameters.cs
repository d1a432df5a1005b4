namespace SolneZa
{
    /// <summary>
    /// Settings of the game server connection (MatchGameClient), set by the game per mode.
    /// </summary>
    public static class UDPParameters
    {
        /// <summary>
        /// Seconds without any datagram from the server after which the connection counts as lost.
        /// </summary>
        public static double DEFAULT_DEACTIVE_TIME = 30.0;

        /// <summary>
        /// Times a reliable message is sent again before the connection counts as lost; -1 never
        /// gives up.
        /// </summary>
        public static int MAX_RESEND_COUNT = 5;
    }
}
