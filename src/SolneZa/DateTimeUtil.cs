using System;

namespace SolneZa
{
    /// <summary>
    /// The service's clock as seen from here: login hands over the service's time (Unix seconds)
    /// and the difference to the local clock is kept.
    /// </summary>
    public static class DateTimeUtil
    {
        private static long s_ServerTimeDelta;

        public static void SetServerTimeDelta(ulong serverTime)
        {
            s_ServerTimeDelta = (long)serverTime - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// The service's current time, in Unix seconds.
        /// </summary>
        public static long ServerNow()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + s_ServerTimeDelta;
        }
    }
}
