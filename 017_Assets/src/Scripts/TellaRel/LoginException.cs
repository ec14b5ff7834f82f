/*
 * Two exception types used by the login flow. InvalidLoginOperationException reports a broken
 * precondition before any login attempt starts. LoginException carries the flags HandleFailedLogin
 * reads: ExposeMessageToUser shows this message in the alert instead of the generic text, and
 * Retryable turns the button into "retry" and reruns the attempt. The message-only constructor
 * leaves both flags false.
 */
using System;

// ReSharper disable once CheckNamespace
namespace TellaRel
{
    public class InvalidLoginOperationException : InvalidOperationException
    {
        public InvalidLoginOperationException(string message) : base(message)
        {
        }

        public InvalidLoginOperationException(Exception innerException) : base(innerException.Message, innerException)
        {
        }

        public InvalidLoginOperationException(string message, Exception innerException) : base(message, innerException)
        {
        }
        
    }
    
    public class LoginException : Exception
    {
        private bool exposeMessageToUser;
        private bool retryable;

        public bool ExposeMessageToUser => exposeMessageToUser;

        public bool Retryable => retryable;


        public LoginException(string message) : base(message) { }

        public LoginException(string message, bool exposeMessageToUser, bool retryable) : base(message)
        {
            this.exposeMessageToUser = exposeMessageToUser;
            this.retryable = retryable;
        }

        public LoginException(string message, bool exposeMessageToUser, bool retryable, Exception innerException) : base(message, innerException)
        {
            this.exposeMessageToUser = exposeMessageToUser;
            this.retryable = retryable;
        }
    }
}
