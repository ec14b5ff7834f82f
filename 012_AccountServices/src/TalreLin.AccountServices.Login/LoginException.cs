using System;

namespace TalreLin.AccountServices.Login
{
    /// <summary>
    /// The login cannot go on for the current user type: the user has to log in again.
    /// </summary>
    public class LoginException : Exception
    {
        public LoginException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
