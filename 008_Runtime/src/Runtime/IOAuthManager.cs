/*
 * Declares the asynchronous OAuth operations a caller needs: obtaining a token by login, renewing
 * one from a refresh token, and revoking one, each cancellable and taking an extra parameter
 * dictionary.
 */
using Cysharp.Threading.Tasks;
using Ralvania.OAuth;
using System.Collections.Generic;
using System.Threading;

public interface IOAuthManager
{
    UniTask<AuthorizationToken> LoginWithOAuth(Dictionary<string, string> additionalHeadersParameters, CancellationToken cancellationToken = default);
    UniTask<AuthorizationToken> RefreshToken(string refreshToken, Dictionary<string, string> additionalHeadersParameters, CancellationToken cancellationToken = default);
    UniTask RevokeToken(AuthorizationToken authorizationToken, Dictionary<string, string> additionalHeadersParameters, CancellationToken cancellationToken = default);
}
