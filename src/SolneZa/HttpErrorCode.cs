namespace SolneZa
{
    /// <summary>
    /// Result of an HTTP request. Success goes under three names (None, Success, OK) that are one
    /// value; a refused request carries its HTTP status number; Timeout also covers a service that
    /// cannot be reached.
    /// </summary>
    public enum HttpErrorCode
    {
        None = 0,
        Success = None,
        OK = None,
        BadRequest = 400,
        Unauthorized = 401,
        Forbidden = 403,
        NotFound = 404,
        Timeout = 408,
        InternalServerError = 500,
    }
}
