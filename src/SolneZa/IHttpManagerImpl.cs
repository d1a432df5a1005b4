namespace SolneZa
{
    /// <summary>
    /// The game's side of HttpManager: told when a request starts and ends, of every result, of a
    /// 401 and of a request that failed after its retry.
    /// </summary>
    public interface IHttpManagerImpl
    {
        void OnStartRequest(HttpRequest curHttpReq);

        void OnEndRequest(HttpRequest nextHttpReq);

        void OnUnauthorized();

        void OnInvokeHTTPResult(string url, string cmd, HttpErrorCode errorCode, string errorMsg);

        void OnRetryFailed(HttpRequest curHttpReq);
    }
}
