/*
 * Raised when login access fails, e.g. checking a session with no user.
 */
using System;

namespace VALROVIA.LoginAccess
{
    public class LoginAccessException : Exception
    {
        public LoginAccessException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
