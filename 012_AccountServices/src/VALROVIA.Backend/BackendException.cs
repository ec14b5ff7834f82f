using System;
using System.Net;

namespace VALROVIA.Backend
{
    /// <summary>
    /// The backend answered with an HTTP error.
    /// </summary>
    public class BackendException : Exception
    {
        public BackendException(HttpStatusCode statusCode, string message) : base(message)
        {
            StatusCode = (int)statusCode;
        }

        public int StatusCode { get; }
    }
}
