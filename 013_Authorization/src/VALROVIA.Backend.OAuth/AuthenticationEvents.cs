/*
 * Callback shapes for authentication notifications; one carries the token.
 */
namespace VALROVIA.Backend.OAuth
{
    public delegate void AuthorizationTokenEvent(AuthorizationToken token);
    public delegate void AuthenticationEvent();
}
