namespace VALROVIA.Backend
{
    /// <summary>
    /// The HTTP status of a backend answer; any code casts to it.
    /// </summary>
    public enum HttpStatusCode
    {
        BadRequest = 400,
        Unauthorized = 401,
        Forbidden = 403,
        NotFound = 404,
        Conflict = 409,
    }
}
