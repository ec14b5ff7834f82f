/*
 * Defines an OAuth client contract with settings, a settable current token, events for a ready
 * token or cancelled authentication, and authenticate, cancel, refresh and revoke operations.
 */
namespace VALROVIA.Backend.OAuth
{
    public interface IOAuthManager
    {
        OAuthSettings Settings { get; }

        AuthorizationToken CurrentToken { get; set; }
        
        event AuthorizationTokenEvent     AuthorizationTokenReady;
        event AuthenticationEvent         AuthenticationCancelled;


        void Authenticate();
        
        void CancelAuthentication();
        
        void RefreshToken();

        void RevokeToken();
    }
    
    /// <summary>
    /// Handler shapes for revocation outcomes; the error variant passes the failure as a string.
    /// </summary>
    public delegate void  RevokeTokenEvent();
    public delegate void  RevokeTokenErrorEvent(string error);
}
