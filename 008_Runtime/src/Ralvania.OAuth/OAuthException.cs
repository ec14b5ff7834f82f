using System;

namespace Ralvania.OAuth
{
    /// <summary>
    /// An authorization that the user, the browser or the authorization server refused or broke off.
    /// </summary>
    public class OAuthException : Exception
    {
        public OAuthException(string message) : base(message) { }
    }
}
