using System;

namespace SolneZa
{
    public static class NetworkUtils
    {
        /// <summary>
        /// Splits "host:port", optionally behind a scheme ("tcp://host:port") and before a path,
        /// into the host and the port. False when either part is missing or the port is no number
        /// in 1..65535.
        /// </summary>
        public static bool ParseUrlAddrAndPort(string url, out string addr, out int port)
        {
            addr = null;
            port = 0;
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }
            string s = url.Trim();
            int scheme = s.IndexOf("://", StringComparison.Ordinal);
            if (scheme >= 0)
            {
                s = s.Substring(scheme + 3);
            }
            int slash = s.IndexOf('/');
            if (slash >= 0)
            {
                s = s.Substring(0, slash);
            }
            int colon = s.LastIndexOf(':');
            if (colon <= 0 || colon == s.Length - 1)
            {
                return false;
            }
            int p;
            if (!int.TryParse(s.Substring(colon + 1), out p) || p <= 0 || p > 65535)
            {
                return false;
            }
            addr = s.Substring(0, colon);
            port = p;
            return true;
        }
    }
}
