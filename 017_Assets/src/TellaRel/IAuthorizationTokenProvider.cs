/*
 * Exposes the current OAuth token, the device secret and the ID token.
 */
using Ralvania.OAuth;

namespace TellaRel
{
    public interface IAuthorizationTokenProvider
    {
        AuthorizationToken AuthorizationToken { get; }

        string DeviceSecret { get; }

        string IdToken { get; }
    }
}
