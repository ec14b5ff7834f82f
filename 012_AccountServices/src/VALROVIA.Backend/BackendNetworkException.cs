using System;

namespace VALROVIA.Backend
{
    /// <summary>
    /// The backend could not be reached.
    /// </summary>
    public class BackendNetworkException : Exception
    {
        public BackendNetworkException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
