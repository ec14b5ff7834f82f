/*
 * Supplies request authorization from the login access controller's current token; CanAuthenticate
 * is true only while a token exists.
 */
using System.Collections.Generic;
using TellaRel.Login;
using VALROVIA.Backend.Authenticator;

public class RalvaniaAuthenticator : IAuthenticator
{
    private readonly LoginAccessController loginAccessController;
    
    public bool CanAuthenticate => loginAccessController?.CurrentToken != null;
    
    public RalvaniaAuthenticator(LoginAccessController loginAccessController)
    {
        this.loginAccessController = loginAccessController;
    }
    
    public void AuthenticateRequestHeaders(Dictionary<string, string> headers)
    {
        // Add throws if an Authorization header is already present, and a null token throws here,
        // so check CanAuthenticate first.
        headers.Add("Authorization", "Bearer " + loginAccessController.CurrentToken.AccessToken);
    }
}
