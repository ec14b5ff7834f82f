/*
 * Anything whose requests use an authenticator that callers can assign.
 */
namespace VALROVIA.Backend.Authenticator
{
    public interface IAuthenticable
    {
        IAuthenticator Authenticator { get; set; }
    }
}
