using System;
using System.Collections.Generic;

namespace SolneZa
{
    /// <summary>
    /// One queued POST: the command sent to Url, its request object, the type its answer is read
    /// into (null when no answer is wanted) and the callbacks waiting for it.
    /// </summary>
    public class HttpRequest
    {
        public string Url;
        public string Cmd;
        public object Request;
        public Type ResponseType;
        public float Timeout;
        public readonly List<Action<HttpErrorCode, object>> Callbacks = new List<Action<HttpErrorCode, object>>();

        internal int RetryCount;

        public bool HasRetried()
        {
            return RetryCount > 0;
        }

        /// <summary>
        /// The same command to the same address with an equal request object (message classes
        /// deriving from HTTP_BaseRequest define the equality).
        /// </summary>
        public bool IsSameRequest(HttpRequest other)
        {
            return other != null && Url == other.Url && Cmd == other.Cmd && ResponseType == other.ResponseType
                && Request != null && Request.Equals(other.Request);
        }
    }
}
